/*
 * Plays JuegoDePalabras from its first stage into the next, then reads the moving-item foregrounds
 * through a non-public property by reflection and counts how often each picture appears.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class JuegoDePalabrasTests
    {
        private readonly ActivityHost _host;

        public JuegoDePalabrasTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Once the first stage has ended, the next one shows every other word's picture four
        /// times and its target's four times and three more.
        /// </summary>
        [Fact]
        public void TheSecondStageShowsFourOfEachPictureAndSevenOfItsTarget()
        {
            using (var activity = _host.Start("JuegoDePalabras"))
            {
                var stateManager = activity.StateManager;
                // State 4 marks the end of the first stage; waiting for it first keeps the
                // following wait for state 2 from matching the first stage.
                _host.RunUntil(() => stateManager.State == 4, 90);
                _host.RunUntil(() => stateManager.State == 2, 30);
                Assert.Equal(2, stateManager.State);

                var foregrounds = (List<IGraphic>)typeof(JuegoDePalabras.JuegoDePalabras).GetProperty("test_movingItemForegrounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                // Grouping by media name gives one count per picture, sorted ascending, so the
                // target's count comes last: three other words give 4, 4, 4, 7.
                var counts = foregrounds.GroupBy(g => g.MediaName).Select(g => g.Count()).OrderBy(c => c).ToList();
                // Builds counts.Count - 1 fours followed by one 7.
                Assert.Equal(Enumerable.Repeat(4, counts.Count - 1).Concat(new[] { 7 }), counts);
            }
        }
    }
}
