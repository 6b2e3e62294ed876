using System;
using System.Reflection;
using System.Threading.Tasks;
using QuaviTix.DynamicDataPOCOs.English;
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

        /// <summary>
        /// A blank of three underscores (answers of three letters or fewer) that ends near the
        /// question's right edge is split inside its length (it was split at its fifth character,
        /// past its end, and threw).
        /// </summary>
        [Fact]
        public void AShortBlankNearTheRightEdgeIsSplit()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(ReadAlongComprehension.ReadAlongComprehension);
            var field = type.GetField("_currentQuestionText", flags);
            using (var activity = _host.Start("ReadAlongComprehension"))
            {
                _host.RunUntil(() => field.GetValue(activity) != null && ((IText)field.GetValue(activity)).GetText().Length > 0, 60);
                var data = (ReadAlongComprehensionDataSetData)type.GetField("_data", flags).GetValue(activity);
                var question = data.Questions[(int)type.GetField("_currentQuestion", flags).GetValue(activity)];
                var reset = type.GetMethod("ResetQuestionText", flags);

                // The blank moves right a letter at a time, to the end of the line and on.
                foreach (var ending in new[] { " by the _", " by the big _", " by the big old _" })
                {
                    for (var letters = 1; letters <= 10; letters++)
                    {
                        typeof(ReadAlongComprehensionQuestion).GetProperty("QuestionText").SetValue(question, "Sam sat on a " + new string('m', letters) + ending);
                        type.GetField("_currentQuestionUnderline", flags).SetValue(activity, "___");
                        reset.Invoke(activity, null);
                    }
                }
            }
        }
    }
}
