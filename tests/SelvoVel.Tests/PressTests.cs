using QuaviTix;
using ValneRex.Enum;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class PressTests
    {
        private readonly ActivityHost _host;

        public PressTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void APressReachesAnEnabledSpriteOnly()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var ended = 0;
                activity.Ended += (s, e) => ended++;
                _host.Frames(2);
                var check = activity.NavBar.GetButtonSprite(NavBarButton.Check);
                var centre = new Point(check.ScreenX + check.Width / 2, check.ScreenY + check.Height / 2);

                activity.NavBar.DisableButton(NavBarButton.Check);
                _host.Click(centre);
                Assert.Equal(0, ended);

                activity.NavBar.EnableButton(NavBarButton.Check);
                _host.Click(centre);
                Assert.Equal(1, ended);
            }
        }

        /// <summary>
        /// A text takes presses on its whole box unless it is set to its characters only (the Sprite
        /// region, as WordATron sets it): MyKindOfArt's glossary words and the table of contents'
        /// widened page numbers are pressed at the middle of their boxes.
        /// </summary>
        [Fact]
        public void ATextTakesPressesOnItsWholeBox()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var text = activity.InitializeText("canvas", 200, 40, new Point(75, 104));
                text.TextAlignment = TextAlignment.Left;
                text.ZIndex = 1000;
                text.Enable();
                var pressed = 0;
                text.Pressed += (s, e) => pressed++;
                _host.Frames(2);

                _host.Click(new Point(175, 124));

                Assert.Equal(1, pressed);
            }
        }
    }
}
