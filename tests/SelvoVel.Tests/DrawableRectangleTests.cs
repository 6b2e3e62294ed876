using System;
using System.Threading;
using QuaviTix;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class DrawableRectangleTests
    {
        private readonly ActivityHost _host;

        public DrawableRectangleTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A drawable rectangle, once sized, takes a stroke: a press on it paints and connects its
        /// points (AlphabetAction's tracing box is sized and never prepared otherwise).
        /// </summary>
        [Fact]
        public void ASizedRectangleCanBePaintedOn()
        {
            using (var activity = _host.Start(d => new TwoStates(d)))
            {
                var box = activity.InitializeDrawableRectangle(200, 200);
                box.Location = new Point(300, 200);
                box.Visible = true;
                box.Enable();
                activity.EnableUserInput();
                _host.Frames(2);

                _host.Click(new Point(400, 300));

                Assert.True(box.PointsConnected);
            }
        }
    }
}
