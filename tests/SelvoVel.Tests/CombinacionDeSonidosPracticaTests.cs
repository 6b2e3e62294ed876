using System.Collections.Generic;
using System.Reflection;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class CombinacionDeSonidosPracticaTests
    {
        private readonly ActivityHost _host;

        public CombinacionDeSonidosPracticaTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The sounds' tutorial (its own InitializeTutorial, the letters of "mesa") plays the
        /// tutorial's first animation, as the syllables' does.
        /// </summary>
        [Fact]
        public void TheTutorialPlaysItsFirstAnimation()
        {
            var animations = typeof(CombinacionDeSilabasPractica.CombinacionDeSilabasPractica).GetField("_tutorialAnimations", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("CombinacionDeSonidosPractica"))
            {
                // State 2 (TutorialA) makes the tutorial in interaction 2 and plays in 3.
                for (int frame = 0; frame < 600 && !(activity.StateManager.State == 2 && activity.StateManager.Interaction > 3); frame++)
                {
                    _host.Frames(1);
                }

                var played = (List<IAnimation>)animations.GetValue(activity);
                Assert.NotNull(played);
                Assert.True(played[0].Visible);
            }
        }
    }
}
