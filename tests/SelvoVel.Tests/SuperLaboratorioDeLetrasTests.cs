using System.Reflection;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Media;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class SuperLaboratorioDeLetrasTests
    {
        private readonly ActivityHost _host;

        public SuperLaboratorioDeLetrasTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// At the end of the first pass the play-again prompt is a clip of its own, not the
        /// correction a wrong pick hears while the right letter flashes.
        /// </summary>
        [Fact]
        public void ThePlayAgainPromptIsNotTheWrongPickCorrection()
        {
            using (var activity = _host.Start("SuperLaboratorioDeLetras", 1))
            {
                var type = typeof(BuildAMonster.BuildAMonster);
                _host.RunUntil(() => activity.StateManager.State == 1 && activity.StateManager.Interaction >= 6);
                _host.Frames(2);
                var monster = (ISprite)type.GetField("_monster", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                _host.Click(new Point(monster.ScreenLocation.X + monster.Width / 2, monster.ScreenLocation.Y + monster.Height / 2));
                _host.RunUntil(() => activity.StateManager.State == 2 && activity.StateManager.Interaction >= 1);
                Assert.Equal(2, activity.StateManager.State);

                typeof(SuperLaboratorioDeLetras.SuperLaboratorioDeLetras)
                    .GetMethod("InitializeState8Audios", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, null);
                var correction = (IAudio)type.GetField("_instruct7", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                var playAgain = (AudioSequence)type.GetField("_instruct11", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);

                // The call enabled the shared nav bar's Info and Let's Go buttons, which the next
                // activity would find enabled.
                activity.NavBar.DisableButton(NavBarButton.Info);
                activity.NavBar.DisableButton(NavBarButton.LetsGo);

                Assert.NotEqual(correction.AudioName, playAgain.Audios[0].AudioName);
            }
        }
    }
}
