/*
 * Starts NewsbreakComprehension in the shared activity host and runs frames until its state
 * manager reaches state 2 at interaction 1 or later. It then clicks the first answer box of the
 * current question and checks that the question's multiple-correct component counted one
 * selection. The question, its boxes and the component are private, so reflection reaches them.
 */
using System.Collections;
using System.Reflection;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Manager;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class MultipleChoiceTests
    {
        private readonly ActivityHost _host;

        public MultipleChoiceTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A multiple choice shows its answers with itself: NewsbreakComprehension's first question
        /// takes a press on an answer as soon as it asks.
        /// </summary>
        [Fact]
        public void AnAnswerIsPressedWithoutTheAnswerAreaBeingShownFirst()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            using (var activity = _host.Start("NewsbreakComprehension"))
            {
                var stateManager = (IStateManager)typeof(Activity).GetProperty("StateManager", flags).GetValue(activity);
                // The loop stops after 400 frames without failing, so a slow start shows up only
                // as a failed lookup or assertion below.
                for (var frame = 0; (stateManager.State != 2 || stateManager.Interaction < 1) && frame < 400; frame++)
                {
                    _host.Frames(1);
                }
                var question = activity.GetType().GetField("_curQuestion", flags).GetValue(activity);
                var box = (ISprite)((IList)question.GetType().GetField("AnswerBoxes").GetValue(question))[0];
                var component = (IMultipleCorrect)question.GetType().GetField("MultipleCorrectComponent", flags).GetValue(question);

                // The click lands on the box's centre, half its width and half its height in from
                // its top-left corner, using integer division.
                _host.Click(new Point(box.ScreenRect.X + box.ScreenRect.Width / 2, box.ScreenRect.Y + box.ScreenRect.Height / 2));

                Assert.Equal(1, component.NumSelected);
            }
        }
    }
}
