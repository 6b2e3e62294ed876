using System;
using System.Collections.Generic;
using System.Reflection;
using ValneRex.Components;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using SelvoVel.DecodableBooks;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class BookTests
    {
        private readonly ActivityHost _host;

        public BookTests(ActivityHost host)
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
                    _host.RunUntil(() => activity.StateManager.State == pageState);

                    Assert.Equal(pageState, activity.StateManager.State);
                }
            }
            finally
            {
                Persistent.ActivitySpecific = null;
            }
        }

        /// <summary>
        /// In record mode the child presses Record on the first page and Stop once the page's
        /// minimum time has passed: the microphone hands RecordingManager the recording, the
        /// play-back state plays that recording back (not a stub), and the page curl then turns to
        /// page 2. The buttons and the curl are pressed through their own events, as other tests of
        /// the host leave sprites over them.
        /// </summary>
        [Fact]
        public void ADecodableBookPlaysBackThePageRecordedAndTurnsToTheNext()
        {
            Persistent.ActivitySpecific = new Dictionary<string, string> { { "Mode", "Record" } };
            try
            {
                using (var activity = _host.Start("DecodableBooks", 1))
                {
                    _host.RunUntil(() => activity.StateManager.State == DecodableBooks.DecodableBooks.REC_STATE_DISPLAY_PAGE && activity.StateManager.Interaction > 4);

                    AudioRecord playedBack = null;
                    activity.AudioManager.AudioStarted += (s, e) => playedBack = e.AudioRecord.Name.StartsWith(RecordingManager.RecordingPrefix) ? e.AudioRecord : playedBack;
                    var panel = (RecordButtonPanel)typeof(DecodableBooks.DecodableBooks).GetField("_buttonPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                    panel.Record.Button.FirePressEnded(panel.Record.Button, new PressEventArgs());
                    _host.RunUntil(() => false, 3);
                    panel.Stop.Button.FirePressEnded(panel.Stop.Button, new PressEventArgs());
                    _host.RunUntil(() => activity.StateManager.State == DecodableBooks.DecodableBooks.REC_STATE_PLAY_BACK && activity.StateManager.Interaction > 10);

                    Assert.Equal(DecodableBooks.DecodableBooks.REC_STATE_PLAY_BACK, activity.StateManager.State);
                    Assert.True(activity.StateManager.Interaction > 10);
                    Assert.False(playedBack.IsStubbed);
                    var book = (IBook)typeof(DecodableBooks.DecodableBooks).GetField("Book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                    book.ForwardPageTurnIndicatorGraphic.FirePressed(book.ForwardPageTurnIndicatorGraphic, new PressEventArgs());
                    _host.RunUntil(() => activity.StateManager.State == DecodableBooks.DecodableBooks.REC_STATE_DISPLAY_PAGE && book.CurrentPage == 2);

                    Assert.Equal(2, book.CurrentPage);
                    Assert.Equal(DecodableBooks.DecodableBooks.REC_STATE_DISPLAY_PAGE, activity.StateManager.State);
                }
            }
            finally
            {
                Persistent.ActivitySpecific = null;
            }
        }

        /// <summary>
        /// In record mode a book whose pages were recorded up to page 2 in an earlier session goes
        /// on at page 3, the first page not yet recorded.
        /// </summary>
        [Fact]
        public void ARecordedBookResumesAfterItsLastRecordedPage()
        {
            Persistent.ActivitySpecific = new Dictionary<string, string> { { "Mode", "Record" } };
            var previous = new StaticPreviousActivityData();
            previous.PreviousRecordings = new[] { new RecordingInfo(null, "Sam and the Cat[2]", null) };
            try
            {
                using (var activity = _host.Start("DecodableBooks", 1))
                {
                    _host.RunUntil(() => activity.StateManager.State == DecodableBooks.DecodableBooks.REC_STATE_DISPLAY_PAGE);

                    var book = (IBook)typeof(DecodableBooks.DecodableBooks).GetField("Book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                    Assert.Equal(3, book.CurrentPage);
                }
            }
            finally
            {
                previous.PreviousRecordings = null;
                Persistent.ActivitySpecific = null;
            }
        }

        /// <summary>
        /// A turn asked for while the last one still flips finishes the last one first, on its own
        /// pages: page 1 to 2 turned, then 2 back to 1, and page 1 is the one left shown.
        /// </summary>
        [Fact]
        public void ATurnDuringAFlipFinishesTheLastTurnOnItsOwnPages()
        {
            Persistent.ActivitySpecific = new Dictionary<string, string> { { "Mode", "FindWord" } };
            try
            {
                using (var activity = _host.Start("DecodableBooks", 1))
                {
                    _host.RunUntil(() => activity.StateManager.State == DecodableBooks.DecodableBooks.DECODABLE_FTW_STATE_PROMPT);
                    var book = (IBook)typeof(DecodableBooks.DecodableBooks).GetField("Book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                    _host.RunUntil(() => book.IsDownloaded && book.Pages.ContainsKey(2));
                    var turns = new List<string>();
                    book.PageTurned += (s, e) => turns.Add(e.CurrentPage + ">" + e.SelectedPage);

                    book.TurnToPage(2);
                    book.TurnToPage(1);
                    _host.RunUntil(() => turns.Count == 2, 5);

                    Assert.Equal(new[] { "1>2", "2>1" }, turns);
                    Assert.True(book.Pages[1].Visible);
                    Assert.False(book.Pages[2].Visible);
                }
            }
            finally
            {
                Persistent.ActivitySpecific = null;
            }
        }

        /// <summary>
        /// HowToReadAStory's book has no cover and asks for no first page: it opens on page 1, and
        /// page 1 is loaded with it, the page the tutorial works on.
        /// </summary>
        [Fact]
        public void ABookWithoutCoverLoadsPageOne()
        {
            using (var activity = _host.Start("HowToReadAStory"))
            {
                for (int i = 0; i < 2000 && activity.StateManager.Interaction < 3; i++)
                {
                    _host.Frames(1);
                }

                var book = (IBook)typeof(ListenToAStory.ListenToAStory).GetField("_book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                Assert.True(book.Pages.ContainsKey(1));
            }
        }

        /// <summary>
        /// A word of a page is found on its page whatever its case, as the child sees it: "sat",
        /// the second word of "Sam sat.", and "Sam" at the start of the line.
        /// </summary>
        [Fact]
        public void APageFindsTheRectanglesOfItsWords()
        {
            Persistent.ActivitySpecific = new Dictionary<string, string> { { "Mode", "FindWord" } };
            try
            {
                using (var activity = _host.Start("DecodableBooks", 1))
                {
                    _host.RunUntil(() => activity.StateManager.State == DecodableBooks.DecodableBooks.DECODABLE_FTW_STATE_PROMPT);

                    var book = (IBook)typeof(DecodableBooks.DecodableBooks).GetField("Book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                    var sam = book.Pages[1].GetWordRects("Sam");
                    var sat = book.Pages[1].GetWordRects("sat");
                    Assert.Single(sam);
                    Assert.Single(sat);
                    Assert.True(sat[0].X > sam[0].X);
                }
            }
            finally
            {
                Persistent.ActivitySpecific = null;
            }
        }

        /// <summary>
        /// ListenToAStory's book (current and next pages, turned by the child) shows its forward
        /// page curl once its first page is read, so the child can turn it.
        /// </summary>
        [Fact]
        public void AListenToAStoryBookShowsItsForwardCurl()
        {
            using (var activity = _host.Start("ListenToAStory", 0))
            {
                _host.Frames(2);
                activity.StateManager.GoToState(300);
                _host.RunUntil(() => activity.StateManager.State == 300 && activity.StateManager.Interaction > 5);

                var book = (IBook)typeof(ListenToAStory.ListenToAStory).GetField("_book", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
                Assert.True(book.ForwardPageTurnIndicatorGraphic.Visible);
            }
        }

        /// <summary>
        /// At the end of ListenToAStory's book the nav bar offers Move On, the button its Move On
        /// handler answers (to read the book again, then to end).
        /// </summary>
        [Fact]
        public void AListenToAStoryBookEndsOnMoveOn()
        {
            using (var activity = _host.Start("ListenToAStory", 0))
            {
                _host.Frames(2);
                activity.StateManager.GoToState(300);
                _host.RunUntil(() => activity.StateManager.State == 300 && activity.StateManager.Interaction > 5);

                typeof(ListenToAStory.ListenToAStory).GetMethod("BookDone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, null);
                Assert.True(activity.NavBar.IsButtonEnabled(ValneRex.Enum.NavBarButton.MoveOn));
            }
        }
    }
}
