/*
 * Starts SoundTrain on the shared host and waits until the template's private
 * moving-clickable-objects component is set. It then reads the component's object collection by
 * reflection and gives the first item's sequential action manager a single action with
 * GoToNextAction set. Running that sequence must raise CompletedAllActions exactly once.
 */
using System.Collections.Generic;
using System.Reflection;
using Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components.MovingClickableObjectsComponent;
using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The actions a moving clickable object runs when it is pressed, one after another, as
    /// SoundTrain (MovingClickableObjectTemplate) runs them on its items.
    /// </summary>
    [Collection("ActivityHost")]
    public class SequentialActionManagerTests
    {
        private readonly ActivityHost _host;

        public SequentialActionManagerTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void ALastActionThatGoesOnToTheNextCompletesTheSequence()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(MovingClickableObjectTemplate.MovingClickableObjectTemplate);
            using (var activity = _host.Start("SoundTrain", 0))
            {
                // The component is set only after some frames have run, so the test polls the
                // private field instead of reading it right after Start.
                _host.RunUntil(() => type.GetField("_movingClickableObjectsComponent", flags).GetValue(activity) != null);
                var component = type.GetField("_movingClickableObjectsComponent", flags).GetValue(activity);
                var items = (IList<IMovingClickableObject>)typeof(MovingClickableObjectsComponent).GetProperty("ObjectCollection", flags).GetValue(component);
                var manager = items[0].SequentialActionManager;
                var completed = 0;
                // Counting the event, not just flagging it, makes both a missing raise and a
                // repeated raise fail.
                manager.CompletedAllActions += (sender, e) => completed++;
                // This action is the only one, so going on to the next reaches the end of the
                // list, and that must still report completion.
                manager.AddRangeOfSequentialActions(new[] { new SequentialAction { ActionName = "disableHitBox", GoToNextAction = true } });

                manager.ExecuteSequenceOfActions();

                Assert.Equal(1, completed);
            }
        }
    }
}
