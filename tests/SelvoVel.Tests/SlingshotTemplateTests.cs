/*
 * Two tests that reach into SlingshotTemplate through private members. The first starts
 * SlingshotRhymes and polls for up to 400 frames until the first-time pre-question audio sequence
 * is set, then calls the private feedback-audio method for question 2. The second has the host's
 * factory make an activity only to borrow its dependencies and common items factory. It then
 * builds a new template around a progress factory that returns a recording progress, and runs it
 * until state 4.
 */
using System.Reflection;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Static;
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
            // The reflection handles are looked up once and reused on every polled frame.
            var firstTime = typeof(SlingshotTemplate.SlingshotTemplate).GetField("_firstTimePreQuestionAudioSequence", flags);
            var configure = typeof(SlingshotTemplate.SlingshotTemplate).GetMethod("CongfigureQuestionFeedbackAudio", flags);
            using (var activity = _host.Start("SlingshotRhymes"))
            {
                // The loop stops as soon as the field is set or after 400 frames, and the assert
                // that follows tells these two outcomes apart.
                for (var frame = 0; firstTime.GetValue(activity) == null && frame < 400; frame++)
                {
                    _host.Frames(1);
                }

                Assert.NotNull(firstTime.GetValue(activity));
                // Index 2 is a real question, unlike the -1 used at setup, so the same media-named
                // clip must also be found here. A null return means no audio was configured.
                Assert.NotNull(configure.Invoke(activity, new object[] { "PreQuestion", 2 }));
            }
        }
    

        /// <summary>
        /// The progress component the activity's factory makes for its questions is shown as the
        /// game is introduced.
        /// </summary>
        [Fact]
        public void TheProgressFromTheFactoryIsShownAtTheIntro()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            Persistent.NextActivity = "SlingshotRhymes";
            Persistent.DataSet = 0;
            var factory = (ActivityFactory)typeof(ActivityHost).GetField("_activityFactory", flags).GetValue(_host);
            // Blocks on the factory's task, and the activity it makes serves only as a source of
            // the dependencies and the items factory.
            var made = factory.Create("SlingshotRhymes", 0).Result;
            var dependencies = (ActivityDependencies)typeof(Activity).GetField("_dependencies", flags).GetValue(made);
            var items = (ICommonTemplateItemsFactory)typeof(SlingshotTemplate.SlingshotTemplate).GetField("_commonTemplateItemsFactory", flags).GetValue(made);
            var progress = new ShownProgress();
            using (var activity = new SlingshotTemplate.SlingshotTemplate(dependencies, new ShownProgressFactory(progress), items))
            {
                var data = (SlingshotTemplate.SlingshotActivityData)typeof(SlingshotTemplate.SlingshotTemplate).GetField("_activityData", flags).GetValue(activity);
                // The progress options are replaced before processing starts, so they are in place
                // when the intro runs.
                data.CommonTemplateActivityData.ProgressOptions = new ProgressOptions();
                activity.StartActivityProcessing();

                // Runs until setup reaches state 4. The assert that follows reports the case where
                // it never did.
                _host.RunUntil(() => activity.StateManager.State >= 4, 10);

                Assert.True(activity.StateManager.State >= 4, "The game was not set up");
                Assert.True(progress.Shown, "The progress was not shown");
            }
        }

        /// <summary>
        /// Returns the one progress it was given, whatever segment count and options it is asked
        /// for, so the test sees the calls the template makes on it.
        /// </summary>
        private class ShownProgressFactory : IProgressComponentFactory
        {
            private readonly IProgressComponent _progress;

            public ShownProgressFactory(IProgressComponent progress)
            {
                _progress = progress;
            }

            public IProgressComponent CreateProgressComponent(int progressSegmentCount, ProgressOptions progressOptions)
            {
                return _progress;
            }
        }

        /// <summary>
        /// Records only Show and Hide, and every other call does nothing.
        /// </summary>
        private class ShownProgress : IProgressComponent
        {
            public bool Shown { get; private set; }

            public void Initialize() { }

            public void SetStatus(ProgressStatus itemStatus, int index) { }

            public void Show() { Shown = true; }

            public void Hide() { Shown = false; }

            public void CenterOnOrientation(int centerAt) { }
        }
    }
}
