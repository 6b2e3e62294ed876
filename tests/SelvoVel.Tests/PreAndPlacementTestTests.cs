using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using QuaviTix;
using SelvoVel.PreAndPlacementTest;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class PreAndPlacementTestTests
    {
        private readonly ActivityHost _host;

        public PreAndPlacementTestTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A passage (PagedPassagePlayer's page: 337 wide, font 20, 490 high) whose first paragraph
        /// alone is taller than the page shows that paragraph as its first page (each page came
        /// out empty, and the pages were made for ever).
        /// </summary>
        [Fact]
        public void AParagraphTallerThanThePageIsAPageOfItsOwn()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var page = activity.InitializeText("");
                page.Width = 337;
                page.FontSize = 20;
                var paragraph = string.Join(" ", Enumerable.Repeat("Bats sleep in caves during the day and hunt for insects at night.", 16));
                var pagedText = typeof(Activity).Assembly.GetType("SelvoVel.PreAndPlacementTest.PagedText");

                var making = Task.Run(() => Activator.CreateInstance(pagedText, page, paragraph + "\nBats are helpful.", 490, Colors.Orange));

                Assert.True(making.Wait(TimeSpan.FromSeconds(10)), "The pages were not made within ten seconds");
                Assert.Equal(paragraph, page.GetText());
            }
        }

        /// <summary>
        /// A unit test's progress bar counts the questions of the sections of its form and unit
        /// near it and passes over the sections with no unit number, as the pretests have (it
        /// threw on them).
        /// </summary>
        [Fact]
        public void TheProgressPassesOverSectionsWithNoUnitNumber()
        {
            var json = "{\"0\":{\"Form\":\"A\",\"UnitNumber\":null,\"TestQuestions\":[{}]}," +
                       "\"1\":{\"Form\":\"A\",\"UnitNumber\":3,\"TestQuestions\":[{},{}]}," +
                       "\"2\":{\"Form\":\"A\",\"UnitNumber\":3,\"TestQuestions\":[{},{},{}]}}";
            var data = new PreAndPlacementTestDataProvider(json, new DynamicDataProvider(null, null), 2);

            var progress = data.GetProgressDict(2, "3");

            Assert.Equal(4, progress["NumOfSeparators"]);
            Assert.Equal(2, progress["NumOfAnsweredQuestions"]);
        }

        /// <summary>
        /// The finale's island walk, its frames a frame's time apart as a learner's, walks the
        /// footprints, fades in the new marker and reports the walk answered, so the finale screen
        /// follows (the walk's timer went on ticking after the last footprint and began the
        /// marker's one-second fade again every half second, so the fade never ended).
        /// </summary>
        [Fact]
        public void TheIslandWalkEndsOnceItsFootprintsAreWalked()
        {
            var currentQuestion = typeof(PreAndPlacementTest.PreAndPlacementTest).GetField("_currentQuestionNum", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("PreAndPlacementTest", 30000))
            {
                var end = DateTime.Now.AddSeconds(20);
                while ((int)currentQuestion.GetValue(activity) == 0 && DateTime.Now < end)
                {
                    _host.Frames(1);
                    Thread.Sleep((int)(ActivityHost.FrameSeconds * 1000));
                }

                Assert.Equal(1, (int)currentQuestion.GetValue(activity));
            }
        }
    }
}
