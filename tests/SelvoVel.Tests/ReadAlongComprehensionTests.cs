using System;
using System.Reflection;
using System.Threading.Tasks;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class ReadAlongComprehensionTests
    {
        private readonly ActivityHost _host;

        public ReadAlongComprehensionTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The question wraps in its width, so its blank, split until its end fits inside that
        /// width, is set (it was split for ever on one unwrapped line).
        /// </summary>
        [Fact]
        public void TheQuestionWithItsBlankWrapsInItsWidth()
        {
            var field = typeof(ReadAlongComprehension.ReadAlongComprehension).GetField("_currentQuestionText", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("ReadAlongComprehension"))
            {
                var setUp = Task.Run(() =>
                {
                    for (var frame = 0; frame < 400 && (field.GetValue(activity) == null || ((IText)field.GetValue(activity)).GetText().Length == 0); frame++)
                    {
                        _host.Frames(1);
                    }
                });

                Assert.True(setUp.Wait(TimeSpan.FromSeconds(60)), "The question was not set within a minute");
                var question = (IText)field.GetValue(activity);
                Assert.InRange(question.NaturalWidth, 1, question.Width);
            }
        }
    }
}
