using System.Reflection;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class MisPrimerosLibritosTests
    {
        private readonly ActivityHost _host;

        public MisPrimerosLibritosTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// MisPrimerosLibritos' book (ShowLeftRightBorders) opens on its cover, read as audio only,
        /// and holds all its pages, so the book's last page (4) is the highest it can turn to.
        /// </summary>
        [Fact]
        public void TheBookOpensOnItsCoverWithAllItsPages()
        {
            var bookField = typeof(MisPrimerosLibritos.MisPrimerosLibritos).GetField("Book", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("MisPrimerosLibritos"))
            {
                // State 2 (ReadPage) comes once the book is made.
                for (int frame = 0; frame < 2000 && activity.StateManager.State != 2; frame++)
                {
                    _host.Frames(1);
                }

                var book = (IBook)bookField.GetValue(activity);
                Assert.Equal(0, book.CurrentPage);
                Assert.Equal(4, book.HighestAvailablePage);
                // The activity disposes its book when the reading ends; stopped before that, the test does.
                book.Dispose();
            }
        }

        /// <summary>
        /// On the book's last page the Let's Go button, the one "let's go" (MPL_3) tells the child
        /// to press, is offered to finish.
        /// </summary>
        [Fact]
        public void TheLastPageOffersLetsGo()
        {
            var bookField = typeof(MisPrimerosLibritos.MisPrimerosLibritos).GetField("Book", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("MisPrimerosLibritos"))
            {
                for (int frame = 0; frame < 2000 && activity.StateManager.State != 2; frame++)
                {
                    _host.Frames(1);
                }

                var book = (IBook)bookField.GetValue(activity);
                book.TurnToPage(4);
                // The page turn runs on the clock, so the frames are spread over real time.
                _host.RunUntil(() => activity.NavBar.IsButtonEnabled(NavBarButton.LetsGo));

                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.LetsGo));
                book.Dispose();
            }
        }

        /// <summary>
        /// The Listen test compares a page's screenshot with that page's Listen baseline
        /// ("Test_MisPrimerosLibritos__Listen_CoverPage" for the cover), not with a Record one.
        /// </summary>
        [Fact]
        public void TheListenTestComparesAPageScreenshotWithTheListenBaselineOfThePage()
        {
            var automation = ScriptedAutomation.In(TestModes.Normal);
            using (var activity = _host.Start(d => new Test_MisPrimerosLibritos__Listen.Test_MisPrimerosLibritos__Listen(d, automation, null, null)))
            {
                typeof(Test_MisPrimerosLibritos__Listen.Test_MisPrimerosLibritos__Listen).GetField("_imageName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(activity, "CoverPage");

                typeof(Test_MisPrimerosLibritos__Listen.Test_MisPrimerosLibritos__Listen).GetMethod("ScreenshotDone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, new object[] { new byte[0] });

                Assert.Equal(new[] { "Test_MisPrimerosLibritos__Listen_CoverPage" }, ((ScriptedAutomation)(object)automation).Expected);
            }
        }
    }
}
