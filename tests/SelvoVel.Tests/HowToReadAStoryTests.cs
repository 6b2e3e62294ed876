using System.Reflection;
using ValneRex.Components;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class HowToReadAStoryTests
    {
        private readonly ActivityHost _host;

        public HowToReadAStoryTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The tutorial's page (the book's page 1) has the hotspots its data gives, which the
        /// tutorial enables and has pressed one by one.
        /// </summary>
        [Fact]
        public void TheTutorialPageHasItsHotspots()
        {
            using (var activity = _host.Start("HowToReadAStory"))
            {
                _host.RunUntil(() => activity.StateManager.State == 1 && activity.StateManager.Interaction >= 1);

                var book = (IBook)typeof(ListenToAStory.ListenToAStory).GetField("_book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                Assert.Equal(3, book.Pages[1].HotSpots.Count);
            }
        }
    }
}
