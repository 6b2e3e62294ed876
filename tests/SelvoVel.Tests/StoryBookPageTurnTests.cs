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

        /// <summary>
        /// Move On from a page in the middle of the story's second reading (here CuentameUnCuento's,
        /// whose Move On after a reading reads it again) turns the book back to its cover and reads
        /// it from there; the page's own turn handler does not also answer that turn.
        /// </summary>
        [Fact]
        public void MoveOnInTheMiddleOfTheSecondReadingReadsTheBookAgainFromTheCover()
        {
            using (var activity = _host.Start("CuentameUnCuento"))
            {
                _host.RunUntil(() => activity.StateManager.State == 300 && activity.StateManager.Interaction >= 6);
                var book = (IBook)typeof(SelvoVel.ListenToAStory.ListenToAStory)
                    .GetField("_book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                while (book.CurrentPage < book.PageCount)
                {
                    var page = book.CurrentPage + 1;
                    book.TurnToPage(page);
                    _host.RunUntil(() => activity.StateManager.State == 303 && book.CurrentPage == page && activity.StateManager.Interaction >= 2);
                }
                activity.OnMoveOnButton();
                _host.RunUntil(() => activity.StateManager.State == 300 && activity.StateManager.Interaction >= 6);
                book.TurnToPage(1);
                _host.RunUntil(() => activity.StateManager.State == 303 && activity.StateManager.Interaction >= 2);

                activity.OnMoveOnButton();
                _host.RunUntil(() => activity.StateManager.State == 300 && activity.StateManager.Interaction >= 6, 10);

                Assert.Equal(300, activity.StateManager.State);
                Assert.Equal(0, book.CurrentPage);
                book.Dispose();
            }
        }
    }
}
