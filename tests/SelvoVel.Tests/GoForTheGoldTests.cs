using System.Collections.Generic;
using System.Reflection;
using SelvoVel.GoForTheGold;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class GoForTheGoldTests
    {
        private readonly ActivityHost _host;

        public GoForTheGoldTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Once a word's play button shows (after a wrong answer), a press on the word's box still
        /// picks the word rather than asking for its video.
        /// </summary>
        [Fact]
        public void APressOnAWordBoxPicksTheWordWhileItsPlayButtonShows()
        {
            using (var activity = _host.Start("GoForTheGold"))
            {
                _host.RunUntil(() => activity.StateManager.State == 3 && activity.StateManager.Interaction >= 13, 60);
                Assert.Equal(3, activity.StateManager.State);

                var button = ((List<GFGVideoButton>)activity.GetType().GetProperty("test_wordButtons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity))[0];
                button.ShowVideoButton();
                var pressed = new List<FireEvent>();
                button.Pressed += (s, e) => pressed.Add(e.FireEvent);
                _host.Click(button.ISprite.ScreenRect.Center);

                Assert.Equal(new[] { FireEvent.WordButton }, pressed);
            }
        }
    }
}
