using System.Reflection;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Primitives;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class GrabasilabasTests
    {
        private readonly ActivityHost _host;

        public GrabasilabasTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// In Mode14, a script that gives a wrong first letter ("0" = false) and the correct
        /// second one still expects the word to be wrong, so the activity's incorrect state is no
        /// failure of the test.
        /// </summary>
        [Fact]
        public void AWrongFirstLetterAndACorrectSecondOneInMode14AreExpectedWrong()
        {
            var test = typeof(Test_Grabasilabas.Test_Grabasilabas);
            using (var activity = StartToTheFirstLetter(ScriptedAutomation.In(TestModes.Mode14)))
            {
                Assert.False((bool)test.GetField("_correctAnswerExpected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity));

                // Its drag done, the second blank gets the correct letter.
                test.GetField("_selectLetterState", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(activity, 1);
                _host.Frames(1);

                Assert.False((bool)test.GetField("_correctAnswerExpected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity));
            }
        }

        /// <summary>
        /// Mode1, which answers correctly, drags the target letter's own tile, which takes
        /// presses, so the drag can start.
        /// </summary>
        [Fact]
        public void TheCorrectFirstLetterIsDraggedFromATileThatTakesPresses()
        {
            var automation = ScriptedAutomation.In(TestModes.Mode1);
            using (StartToTheFirstLetter(automation))
            {
                var clicked = ((ScriptedAutomation)(object)automation.Controller).Clicked;
                Assert.Equal("m", clicked.GetText());
                Assert.True(clicked.IsClickable);
            }
        }

        /// <summary>
        /// Starts the test on data set 1 with the automation and runs it to the first letter's
        /// drag, at interaction 4 of the placement (state 2).
        /// </summary>
        private Test_Grabasilabas.Test_Grabasilabas StartToTheFirstLetter(IAutomation automation)
        {
            var activity = _host.Start(d =>
            {
                d.DynamicDataProvider.LoadJsonFile("DynamicData/Grabasilabas.json");
                Persistent.DataSet = 1;
                return new Test_Grabasilabas.Test_Grabasilabas(d, automation, null, new SystemDateTime());
            });
            _host.RunUntil(() => activity.StateManager.State == 2 && activity.StateManager.Interaction == 4);
            _host.Frames(1);
            return activity;
        }
    }
}
