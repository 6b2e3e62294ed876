/*
 * Starts SlingshotRhymes and waits up to 400 frames for the private first-time pre-question audio
 * sequence to be built. It then calls the private CongfigureQuestionFeedbackAudio for
 * "PreQuestion" with question index 2 and expects a result, so a media-named clip serves a real
 * question as well as the setup's index -1.
 */
using System.Reflection;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class SlingshotTemplateTests
    {
        private readonly ActivityHost _host;

        public SlingshotTemplateTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A bundle's media-named clip plays for any question, and for the setup's first-time
        /// audio, which is made for no question (index -1).
        /// </summary>
        [Fact]
        public void AMediaNamedClipPlaysForAnyQuestion()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var firstTime = typeof(SlingshotTemplate.SlingshotTemplate).GetField("_firstTimePreQuestionAudioSequence", flags);
            var configure = typeof(SlingshotTemplate.SlingshotTemplate).GetMethod("CongfigureQuestionFeedbackAudio", flags);
            using (var activity = _host.Start("SlingshotRhymes"))
            {
                for (var frame = 0; firstTime.GetValue(activity) == null && frame < 400; frame++)
                {
                    _host.Frames(1);
                }

                // If the 400 frames pass without the sequence, this assertion is the one that
                // fails.
                Assert.NotNull(firstTime.GetValue(activity));
                Assert.NotNull(configure.Invoke(activity, new object[] { "PreQuestion", 2 }));
            }
        }
    }
}
