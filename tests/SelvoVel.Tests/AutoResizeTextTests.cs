using QuaviTix;
using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// InformationalText's glossary and index lines are made with autoResize: they wrap at their
    /// width and their box grows to their lines, which places the next line under them.
    /// </summary>
    [Collection("ActivityHost")]
    public class AutoResizeTextTests
    {
        private readonly ActivityHost _host;

        public AutoResizeTextTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void AnAutoResizedTextWrapsAndIsAsHighAsItsLines()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var oneLine = activity.InitializeText("map", 80, 40, Point.Origin, autoResize: true);
                var text = activity.InitializeText("map: a drawing of a place that shows where things are", 80, 40, Point.Origin, autoResize: true);

                Assert.True(text.WordWrap);
                Assert.Equal(oneLine.NaturalHeight, oneLine.Height);
                Assert.Equal(text.NaturalHeight, text.Height);
                Assert.True(text.Height > 40);
            }
        }
    }
}
