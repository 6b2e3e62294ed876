using System.Collections;
using System.Reflection;
using ValneRex.Components;
using ValneRex.Manager;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class ReadingAceTests
    {
        private readonly ActivityHost _host;

        public ReadingAceTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Each answer's words sit beside its box, on the box's row, not further down the pane
        /// over the next question (whose hint press would then reach them).
        /// </summary>
        [Fact]
        public void EachAnswerTextSitsOnItsBoxsRow()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            // Its pages, left on the stage by the activity, go at its end as the program's do.
            _host.Run("ReadingAce", 0, activity =>
            {
                var stateManager = (IStateManager)typeof(Activity).GetProperty("StateManager", flags).GetValue(activity);
                // Interaction 1 of the question state lays the questions out.
                _host.RunUntil(() => stateManager.State == 3 && stateManager.Interaction >= 2);
                var questions = (IList)typeof(ReadingAce.ReadingAce).GetField("_questions", flags).GetValue(activity);

                Assert.Equal(2, questions.Count);
                foreach (var question in questions)
                {
                    var component = (IMultipleCorrect)question.GetType().GetField("_subComponent", flags).GetValue(question);
                    for (var i = 0; i < component.Answers().Count; i++)
                    {
                        Assert.Equal(component.Answers()[i].ScreenY, component.GetAnswerText(i).ScreenY);
                    }
                }
            });
        }
    }
}
