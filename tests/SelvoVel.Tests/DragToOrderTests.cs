using System.Collections.Generic;
using Lanvania.Framework.Components.Factory;
using QuaviTix;
using UnityEngine.StandIn;
using ValneRex.Framework;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class DragToOrderTests
    {
        private readonly ActivityHost _host;

        public DragToOrderTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// ComponentTester's words are enabled as the widget is made, before its Layout: a word
        /// dragged then stays in the widget's column.
        /// </summary>
        [Fact]
        public void AWordDraggedBeforeLayoutStaysInTheColumn()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var factory = new DragToOrderFactory(activity.Factory.GraphicFactory, activity.Factory.RectangleFactory, activity.Factory.TextFactory, null);
                var words = factory.CreateWithMediaset(activity.MediaSet, "CorrectMark", "IncorrectMark",
                    new List<StringOrderPair> { new StringOrderPair("You", 2), new StringOrderPair("Hello", 0), new StringOrderPair("There", 1) }, new Point(50, 50), 200, 24);
                // The widget gets two frames before any mouse input, so the drag starts on words
                // already shown.
                _host.Frames(2);

                // The press at (90, 55) falls inside the column that starts at (50, 50), which is
                // 200 wide with rows 24 high.
                _host.MoveMouse(new Point(90, 55));
                PlayerLoop.SetMouseButton(0, true);
                _host.Frames(1);
                _host.MoveMouse(new Point(190, 75));
                _host.Frames(2);
                // The locations are read before the release, while the drag still holds the word.
                var dragged = words.TextList().ConvertAll(text => text.Location);
                PlayerLoop.SetMouseButton(0, false);
                _host.Frames(1);

                // (50, 70) is 20 below the column's start. The mouse moved 100 right and 20 down,
                // and only the downward part shows in a location.
                Assert.Contains(new Point(50, 70), dragged);
                Assert.All(dragged, location => Assert.Equal(50, location.X));
            }
        }
    }
}
