using QuaviTix;
using SelvoVel.JuegoDePalabras;
using ValneRex.Manager;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class MovingItemTests
    {
        private readonly ActivityHost _host;

        public MovingItemTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A balloon of JuegoDePalabras (a raindrop of LluviaDePalabras) pressed where its picture
        /// does not cover it is a press on the picture, which the activity counts.
        /// </summary>
        [Fact]
        public void APressOnTheBalloonIsAPressOnItsPicture()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var points = new[] { new Point(0, 600) };
                var item = new MovingItem(activity.InitializeGraphic("balloon_red"), points, points, 30);
                var picture = activity.InitializeGraphic("perro");
                var presses = 0;
                picture.Pressed += (sender, e) => presses++;
                item.SetForegroundImage(picture, picture.MediaName);

                item.BackgroundImage.FirePressed(item.BackgroundImage, new PressEventArgs());

                Assert.Equal(1, presses);
            }
        }
    }
}
