using System.Reflection;
using ValneRex.Enum;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class UnderstandingContextTests
    {
        private readonly ActivityHost _host;

        public UnderstandingContextTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The tutorial's sentence, with both clues added to it, wraps in its 710-wide box, so the
        /// clue words lie on the screen where a press finds them.
        /// </summary>
        [Fact]
        public void TheSentenceWithItsCluesWrapsInItsBox()
        {
            var field = typeof(UnderstandingContext.UnderstandingContext).GetField("_pgraphTxt", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("UnderstandingContext", 0))
            {
                _host.Frames(5);
                activity.StateManager.GoToState(20);
                for (var i = 0; i < 2000 && !(activity.StateManager.State == 20 && activity.StateManager.Interaction >= 4); i++)
                {
                    _host.Frames(1);
                }
                activity.StateManager.GoToInteraction(10);
                for (var i = 0; i < 2000 && activity.StateManager.Interaction < 13; i++)
                {
                    _host.Frames(1);
                }
                activity.StateManager.GoToInteraction(20);
                for (var i = 0; i < 2000 && activity.StateManager.Interaction < 21; i++)
                {
                    _host.Frames(1);
                }
                var sentence = (IText)field.GetValue(activity);

                Assert.Contains("finger", sentence.GetText());
                Assert.InRange(sentence.NaturalWidth, 1, 710);
            }
        }

        /// <summary>
        /// The intro's Move On prompt enables the nav bar's Move On button, which its test asks
        /// for as Skip.
        /// </summary>
        [Fact]
        public void TheIntroPromptOffersSkip()
        {
            using (var activity = _host.Start("UnderstandingContext", 0))
            {
                _host.Frames(5);
                activity.StateManager.GoToInteraction(10);
                for (var i = 0; i < 2000 && activity.StateManager.Interaction < 11; i++)
                {
                    _host.Frames(1);
                }

                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.Skip));
            }
        }
    }
}
