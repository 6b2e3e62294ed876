/*
 * Checks that TuneIn's _selectableQuestion is cleared when InitQuestionSentence sets up a question
 * of another type after an ImportantWords question. The test reaches the activity's private fields
 * and method through reflection.
 */
using System.Reflection;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class TuneInTests
    {
        private readonly ActivityHost _host;

        public TuneInTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void AQuestionOfAnotherTypeAfterAnImportantWordsQuestionHasNoTappableSentence()
        {
            using (var activity = _host.Start("TuneIn", 0))
            {
                var type = typeof(global::SelvoVel.TuneIn.TuneIn);
                var sentence = type.GetField("_selectableQuestion", BindingFlags.Instance | BindingFlags.NonPublic);
                // Data set 0's first question is an ImportantWords question, its second a Detail one.
                for (var i = 0; i < 2000 && sentence.GetValue(activity) == null; i++)
                {
                    // Up to 2000 frames are allowed for the first question to fill the field. The
                    // assert after the loop fails if it never does.
                    _host.Frames(1);
                }
                Assert.NotNull(sentence.GetValue(activity));

                // Setting the question number to 1 selects the second question. The test then
                // calls the private initialiser directly instead of playing through the first
                // question.
                type.GetField("_currQuestionNum", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(activity, 1);
                type.GetMethod("InitQuestionSentence", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, null);

                Assert.Null(sentence.GetValue(activity));
            }
        }
    }
}
