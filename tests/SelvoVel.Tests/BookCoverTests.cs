using System.Collections.Generic;
using SelvoVel.DecodableBooks;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class BookCoverTests
    {
        private readonly ActivityHost _host;

        public BookCoverTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// DecodableBooks opens its book on the cover, one page at a time. The cover page, which
        /// has no text boxes of its own, loads, and the activity turns to its first page and waits
        /// for the child there: the word prompt in find-a-word, the page display in record.
        /// </summary>
        [Theory]
        [InlineData("FindWord", DecodableBooks.DecodableBooks.DECODABLE_FTW_STATE_PROMPT)]
        [InlineData("Record", DecodableBooks.DecodableBooks.REC_STATE_DISPLAY_PAGE)]
        public void ADecodableBookLoadsItsCoverAndReachesItsFirstPage(string mode, int pageState)
        {
            Persistent.ActivitySpecific = new Dictionary<string, string> { { "Mode", mode } };
            try
            {
                using (var activity = _host.Start("DecodableBooks", 1))
                {
                    for (int i = 0; i < 2000 && activity.StateManager.State != pageState; i++)
                    {
                        _host.Frames(1);
                    }

                    Assert.Equal(pageState, activity.StateManager.State);
                }
            }
            finally
            {
                Persistent.ActivitySpecific = null;
            }
        }
    }
}
