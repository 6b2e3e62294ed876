using QuaviTix;
using ValneRex.Framework;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class CameraTests
    {
        [Fact]
        public void TheMainCameraPutsAStagePointOnItsPixel()
        {
            // Sprites stand at Translator.ToVector of their stage point; the automation clicks
            // where the main camera puts that point on the 800 by 600 screen (from the bottom left).
            var screenPoint = new ILECameras().Main.WorldToScreenPoint(Translator.ToVector(new Point(144, 371)));

            Assert.Equal(144f, screenPoint.x, 3);
            Assert.Equal(229f, screenPoint.y, 3);
        }
    }
}
