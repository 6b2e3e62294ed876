using QuaviTix;
using SelvoVel.Sprites;
using ValneRex.Manager;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class SpriteDragTests
    {
        private readonly ActivityHost _host;

        public SpriteDragTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A draggable sprite taken while it moves (a car snapping back after a wrong drop in
        /// CombinacionDeSilabasIntroduccion) stays where the press took it.
        /// </summary>
        [Fact]
        public void ADraggableSpritePressedWhileItMovesStopsWhereItIs()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var car = activity.InitializeGraphic("Graphic");
                car.Dragging.IsEnabled = true;
                car.MoveTo(new Point(400, 300), 1000);
                _host.Frames(2);

                var taken = car.Location;
                ((Sprite)car).OnPressBegan(new PressEventArgs());
                _host.Frames(5);

                Assert.Equal(taken, car.Location);
            }
        }
    }
}
