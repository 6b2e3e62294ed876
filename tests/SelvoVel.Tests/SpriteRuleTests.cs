using QuaviTix;
using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The sprite rules that dragging a part onto its place rests on (BuildAMonster, the stamps).
    /// </summary>
    [Collection("ActivityHost")]
    public class SpriteRuleTests
    {
        private readonly ActivityHost _host;

        public SpriteRuleTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void AScaleFactorIsOfTheNaturalSizeNotOfTheSizeReached()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var graphic = activity.InitializeGraphic("background");

                graphic.Resize(0.5, true);
                graphic.Resize(0.5, true);
                Assert.Equal(graphic.NaturalWidth * 0.5, graphic.Width);
                graphic.Resize(1.0, true);
                Assert.Equal(graphic.NaturalWidth, graphic.Width);
            }
        }

        [Fact]
        public void AFadeTakesTheChildrenWithIt()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var parent = activity.Factory.RectangleFactory.Create();
                var child = activity.InitializeGraphic("Graphic", parent);

                var fade = parent.FadeTo(100, 0.4f);
                _host.Frames(10);

                Assert.True(fade.IsFinished);
                Assert.Equal(0.4f, (float)child.Opacity);
            }
        }

        /// <summary>
        /// A fade changes the opacity alone: a hidden sprite faded in stays hidden until it is shown
        /// (CognadosPractica fades in every card back, and turns back over only those still hidden).
        /// </summary>
        [Fact]
        public void AHiddenSpriteFadedInStaysHidden()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var graphic = activity.InitializeGraphic("Graphic");
                graphic.Visible = false;
                graphic.Opacity = 0;

                var fade = graphic.FadeIn(100);
                _host.Frames(10);

                Assert.True(fade.IsFinished);
                Assert.Equal(1, graphic.Opacity);
                Assert.False(graphic.Visible);
            }
        }

        /// <summary>
        /// A container hidden by ElementVisible hides itself alone: its children stay shown and
        /// take presses (MonitorYourProgress' third bar graph).
        /// </summary>
        [Fact]
        public void ElementVisibleHidesTheSpriteNotItsChildren()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var container = activity.Factory.RectangleFactory.Create();
                var child = activity.InitializeGraphic("Graphic", container);
                child.Enable();

                container.ElementVisible = false;

                Assert.True(child.IsClickable);
            }
        }

        [Fact]
        public void AJiggableSpriteStillEndsItsMove()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var text = activity.InitializeText("a");
                text.IsJiggable = true;

                var move = text.MoveTo(new Point(100, 100), 100);
                _host.Frames(10);

                Assert.True(move.IsFinished);
                Assert.Equal(new Point(100, 100), text.Location);
            }
        }

        /// <summary>
        /// A new turn stops the sprite's last turn alone: its move goes on to its end (BrilliantBugs'
        /// bug rocks as it crawls in, and the rocking stops when the move completes).
        /// </summary>
        [Fact]
        public void ANewTurnLeavesTheMoveRunning()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var graphic = activity.InitializeGraphic("Graphic");
                var moved = false;
                graphic.MoveCompleted += (sender, e) => moved = true;

                var move = graphic.MoveTo(new Point(100, 100), 300);
                graphic.RotateToAroundPoint(8, 200, new Point(0, 0));
                _host.Frames(1);
                graphic.RotateToAroundPoint(0, 50, new Point(0, 0));
                _host.Frames(30);

                Assert.True(moved);
                Assert.True(move.IsFinished);
            }
        }
    }
}
