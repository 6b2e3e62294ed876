/*
 * Checks how PointsAndReasons handles a press on a reason card. After two frames it clears the
 * private _duringVideo flag and builds a box graphic with a text child. It then calls the private
 * TextOnPressBegan handler directly with the card as sender, expecting the child text to be
 * highlighted.
 */
using System.Reflection;
using ValneRex.Manager;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class PointsAndReasonsTests
    {
        private readonly ActivityHost _host;

        public PointsAndReasonsTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A reason card (a box graphic with its text as child) highlights its text as it is
        /// picked up.
        /// </summary>
        [Fact]
        public void APickedUpCardHighlightsItsText()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            using (var activity = _host.Start("PointsAndReasons"))
            {
                _host.Frames(2);
                typeof(PointsAndReasons.PointsAndReasons).GetField("_duringVideo", flags).SetValue(activity, false);
                var card = activity.InitializeGraphic("box_trans1", null, false);
                var text = activity.InitializeText("Cats are clean.", card);

                // Calling the handler directly bypasses input routing, so the card needs no
                // position on screen.
                typeof(PointsAndReasons.PointsAndReasons).GetMethod("TextOnPressBegan", flags).Invoke(activity, new object[] { card, new PressEventArgs() });

                Assert.True(text.IsHighlighted);
            }
        }
    }
}
