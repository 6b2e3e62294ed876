using System.Reflection;
using QuaviTix;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class PresentingVowelsTests
    {
        private readonly ActivityHost _host;

        public PresentingVowelsTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Data set 3, which has no background text, takes down the splash screen and puts the
        /// background on the stage as the vowels are shown, as the other data sets do.
        /// </summary>
        [Fact]
        public void DataSetThreeReplacesTheSplashScreenWithTheBackground()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(PresentingVowels.PresentingVowels);
            using (var activity = _host.Start("PresentingVowels", 3))
            {
                var stateManager = activity.StateManager;
                _host.RunUntil(() => stateManager.State == 20 && stateManager.Interaction > 0);

                var splashScreen = (IGraphic)type.GetField("_splashScreen", flags).GetValue(activity);
                var background = (IGraphic)type.GetField("_background", flags).GetValue(activity);
                Assert.True(stateManager.State == 20 && stateManager.Interaction > 0, "The vowels were not shown");
                Assert.True(splashScreen.IsDisposed, "The splash screen is still on the stage");
                Assert.Equal(Point.Origin, background.Location);
            }
        }
    }
}
