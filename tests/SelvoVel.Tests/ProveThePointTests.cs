/*
 * Exercises ProveThePoint through its private members. One test waits for the passage text and
 * checks that its natural width fits the 400-wide box. The other plays data set 1 by invoking the
 * private ready handler and selecting choices directly, answering wrong before answering right.
 * The state manager's state and interaction numbers mark each point at which the next press may be
 * made.
 */
using System.Collections.Generic;
using System.Reflection;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components;
using ValneRex.Manager;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class ProveThePointTests
    {
        private readonly ActivityHost _host;

        public ProveThePointTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The passage wraps in its 400-wide box on the left, beside the instructions.
        /// </summary>
        [Fact]
        public void ThePassageWrapsInItsBox()
        {
            var field = typeof(ProveThePoint.ProveThePoint).GetField("_paragraphText", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("ProveThePoint"))
            {
                // The loop waits at most 200 frames for the passage; if the passage never appears,
                // the test fails when its width is read.
                for (var frame = 0; field.GetValue(activity) == null && frame < 200; frame++)
                {
                    _host.Frames(1);
                }
                var passage = (ISelectableText)field.GetValue(activity);

                // A lower bound of 1 also requires that some text was laid out.
                Assert.InRange(passage.TextObject.NaturalWidth, 1, 400);
            }
        }

        /// <summary>
        /// In practice (data set 1) a main point found after a wrong pick is not counted: the
        /// point score counts first tries only.
        /// </summary>
        [Fact]
        public void APointFoundAfterAWrongPickIsNotCounted()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(ProveThePoint.ProveThePoint);
            var ready = type.GetMethod("ReadyButtonOnPressed", flags);
            using (var activity = _host.Start("ProveThePoint", 1))
            {
                var states = activity.StateManager;
                _host.RunUntil(() => states.State == 2 && states.Interaction >= 3, 60);
                ready.Invoke(activity, new object[] { null, new PressEventArgs() });
                _host.RunUntil(() => states.State == 3 && states.Interaction >= 3);

                var paragraph = (ISelectableText)type.GetField("_paragraphText", flags).GetValue(activity);
                var passage = ((List<ProveThePointDataCollection.ProveThePointData>)type.GetField("_data", flags).GetValue(activity))[0];
                var correct = passage.Choices.IndexOf(passage.CorrectChoice);
                // Picks any choice but the correct one: index 1 when the correct choice is first,
                // otherwise index 0. For example, with the correct choice at 2, choice 0 is
                // picked.
                paragraph.SelectChoice(correct == 0 ? 1 : 0);
                ready.Invoke(activity, new object[] { null, new PressEventArgs() });
                _host.RunUntil(() => states.State == 5 && states.Interaction >= 3);
                paragraph.SelectChoice(correct);
                ready.Invoke(activity, new object[] { null, new PressEventArgs() });
                _host.RunUntil(() => states.State == 7);

                Assert.Equal(7, states.State);
                // The point was found only on the second try, so the score is expected to be 0.
                Assert.Equal(0, (int)type.GetField("_identifyPointPercentageScoring", flags).GetValue(activity));
            }
        }
    }
}
