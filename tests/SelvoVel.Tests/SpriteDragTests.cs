using QuaviTix;
using SelvoVel.Sprites;
using UnityEngine.StandIn;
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
        /// <summary>
        /// A card dragged and let go in the frame the pointer makes its last step (StoryCircles'
        /// cards dropped on a region) lies under the point where it was let go.
        /// </summary>
        [Fact]
        public void ADraggedSpriteLetGoAsThePointerMovesEndsUnderThePoint()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var card = activity.InitializeGraphic("Graphic");
                card.Location = new Point(100, 100);
                card.Dragging.IsEnabled = true;
                card.Enable();
                activity.EnableUserInput();
                _host.Frames(2);

                _host.MoveMouse(new Point(105, 105));
                PlayerLoop.SetMouseButton(0, true);
                _host.Frames(1);
                _host.MoveMouse(new Point(155, 125));
                _host.Frames(1);
                _host.MoveMouse(new Point(205, 145));
                PlayerLoop.SetMouseButton(0, false);
                _host.Frames(1);

                Assert.True(card.HitTest(new Point(205, 145)));
            }
        }

        /// <summary>
        /// A draggable sprite pressed and held still, let go in the frame the pointer moves
        /// (Test_SpellBall puts the pointer back on the tutorial ball's middle as it lets go), is
        /// tapped: it has no press move, so SpellBall takes the tap and does not drop the ball.
        /// </summary>
        [Fact]
        public void ASpritePressedStillAndLetGoAsThePointerMovesIsTapped()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var ball = activity.InitializeGraphic("Graphic");
                ball.Location = new Point(100, 100);
                ball.Dragging.IsEnabled = true;
                ball.Enable();
                activity.EnableUserInput();
                var moves = 0;
                ball.PressMoved += (sender, args) => moves++;
                _host.Frames(2);

                _host.MoveMouse(new Point(101, 101));
                PlayerLoop.SetMouseButton(0, true);
                _host.Frames(1);
                _host.MoveMouse(new Point(110, 110));
                PlayerLoop.SetMouseButton(0, false);
                _host.Frames(1);

                Assert.Equal(0, moves);
            }
        }

        /// <summary>
        /// A sprite bounded to a line (a bound with a zero side) keeps its point on the line and
        /// within its length: ArtWithAPurpose's slider, bounded to 305-445 on its track, dragged far
        /// off it stays at the track's end, and brought back it is again under the point it was
        /// taken by.
        /// </summary>
        [Fact]
        public void ASpriteBoundedToALineStaysOnIt()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var slider = activity.InitializeGraphic("Graphic");
                slider.Location = new Point(375, 547);
                slider.Dragging.Rect = new Rect(305, 547, 140, 0);
                slider.Dragging.IsEnabled = true;
                slider.Enable();
                activity.EnableUserInput();
                _host.Frames(2);

                _host.MoveMouse(new Point(380, 552));
                PlayerLoop.SetMouseButton(0, true);
                _host.Frames(1);
                _host.MoveMouse(new Point(540, 426));
                _host.Frames(1);
                _host.MoveMouse(new Point(700, 300));
                _host.Frames(1);
                Assert.Equal(new Point(445, 547), slider.Location);
                _host.MoveMouse(new Point(420, 552));
                PlayerLoop.SetMouseButton(0, false);
                _host.Frames(1);

                Assert.Equal(new Point(415, 547), slider.Location);
            }
        }
    }
}
