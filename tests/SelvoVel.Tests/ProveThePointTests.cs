using System.Reflection;
using ValneRex.Components;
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
                for (var frame = 0; field.GetValue(activity) == null && frame < 200; frame++)
                {
                    _host.Frames(1);
                }
                var passage = (ISelectableText)field.GetValue(activity);

                Assert.InRange(passage.TextObject.NaturalWidth, 1, 400);
            }
        }
    }
}
