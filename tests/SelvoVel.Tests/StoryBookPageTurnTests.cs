using System.Reflection;
using ValneRex.Components;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class StoryBookPageTurnTests
    {
        private readonly ActivityHost _host;

        public StoryBookPageTurnTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The story book of ListenToAStory (here CuentameUnCuento's), which shows only its current
        /// and next pages, offers its forward page curl once the first page is read.
        /// </summary>
        [Fact]
        public void AStoryBookOffersItsForwardCurlAfterItsFirstPage()
        {
            using (var activity = _host.Start("CuentameUnCuento"))
            {
                for (int i = 0; i < 400 && !(activity.StateManager.State == 300 && activity.StateManager.Interaction >= 6); i++)
                {
                    _host.Frames(5);
                }
                var book = (IBook)typeof(SelvoVel.ListenToAStory.ListenToAStory)
                    .GetField("_book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);

                Assert.True(book.ForwardPageTurnIndicatorGraphic.IsClickable);
                // The activity disposes its book when the story ends; stopped before that, the test does.
                book.Dispose();
            }
        }
    }
}
