using QuaviTix;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class TextLayoutTests
    {
        private readonly ActivityHost _host;

        public TextLayoutTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// CenterAndLeftJustifyOnParent lays the text in a box as high as its parent with its lines
        /// centred in it, so a character's place in the text counts from the parent's top (SolveIt's
        /// test presses a sentence at the text background's location plus that place).
        /// </summary>
        [Fact]
        public void ATextCentredOnItsParentIsAsHighAsItsParent()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var background = activity.Factory.RectangleFactory.Create(new Rect(40, 20, 715, 315));
                var text = activity.InitializeText("Room 12 was very noisy.", 21, background);
                text.CenterAndLeftJustifyOnParent(20);

                Assert.Equal(background.Height, text.Height);
                Assert.Equal((background.Height - text.NaturalHeight) / 2, text.ConvertPositionToLocation(0).Y);
            }
        }
    }
}
