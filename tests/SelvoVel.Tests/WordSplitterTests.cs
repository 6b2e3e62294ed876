/*
 * Builds a word splitter for "rabbit" out of the running activity's factories and media set. It
 * then checks that one click on the separator's centre raises SeparatorPressEnded exactly once.
 */
using Lanvania.Framework.Components.Factory;
using QuaviTix;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class WordSplitterTests
    {
        private readonly ActivityHost _host;

        public WordSplitterTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void TheSeparatorTakesPresses()
        {
            // The EndOfProduct activity only provides the text, graphic and rectangle factories
            // and the media set the splitter needs.
            using (var activity = _host.Start("EndOfProduct"))
            {
                _host.Frames(2);
                // SyllableSplit's splitter: the learner presses and drags the lightning bolt.
                var factory = new WordSplitterFactory(activity.Factory.TextFactory, activity.Factory.GraphicFactory, activity.Factory.RectangleFactory);
                var splitter = factory.Create("rabbit", new Point(200, 200), activity.MediaSet, "LightningBolt", "LightningBoltHi");
                // Layout comes before the SeparatorLocation, SeparatorWidth and SeparatorHeight
                // values that the click below reads.
                splitter.Layout();
                var ended = 0;
                splitter.SeparatorPressEnded += (s, e) => ended++;
                _host.Frames(2);

                // The click lands at the separator's top-left plus half its width and height, the
                // centre of its bounds.
                _host.Click(new Point(splitter.SeparatorLocation.X + splitter.SeparatorWidth / 2, splitter.SeparatorLocation.Y + splitter.SeparatorHeight / 2));

                Assert.Equal(1, ended);
            }
        }
    }
}
