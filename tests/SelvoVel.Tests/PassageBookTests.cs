/*
 * Starts TimeToRead with 1 as its second argument and lets 100 frames run. It then reads the
 * private Book property to check that the activity built a five-page book whose second page begins
 * with the passage's first words.
 */
using System.Reflection;
using SelvoVel.Passage;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class PassageBookTests
    {
        private readonly ActivityHost _host;

        public PassageBookTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void TimeToReadMakesTheBookOfItsPassage()
        {
            using (var activity = _host.Start("TimeToRead", 1))
            {
                // A fixed 100 frames, with no wait on a condition, is all the time the book gets
                // to be built.
                _host.Frames(100);

                // The book's footers show the passage's title, which the passage data gives them.
                var book = (ReadablePassageBook)activity.GetType().GetProperty("Book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                Assert.NotNull(book);
                Assert.Equal(5, book.Pages.Count);
                Assert.StartsWith("A group of bees", book.Pages[1].TextBoxes[0].GetText().Trim());
            }
        }
    }
}
