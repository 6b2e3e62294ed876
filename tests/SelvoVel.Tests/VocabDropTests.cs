using System;
using System.Reflection;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class VocabDropTests
    {
        private readonly ActivityHost _host;

        public VocabDropTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A right answer ends its word's round after five seconds; the next word's round waits
        /// for its own right answer and does not end on the clock.
        /// </summary>
        [Fact]
        public void TheNextWordWaitsForItsRightAnswer()
        {
            using (var activity = _host.Start("VocabDrop", 0))
            {
                var type = typeof(VocabDrop.VocabDrop);
                var stateManager = activity.StateManager;
                _host.RunUntil(() => stateManager.State == 8 && stateManager.Interaction > 3, 60);
                Assert.Equal(8, stateManager.State);

                // The falling items' handler of a right answer.
                type.GetMethod("HandleCorrectAnswer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, new object[] { null, null });
                var wordIndex = type.GetField("_currentWordIndex", BindingFlags.Instance | BindingFlags.NonPublic);
                _host.RunUntil(() => (int)wordIndex.GetValue(activity) == 1, 10);
                _host.RunUntil(() => false, 7);

                Assert.Equal(1, (int)wordIndex.GetValue(activity));
            }
        }
    }
}
