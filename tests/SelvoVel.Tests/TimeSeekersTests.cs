using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using QuaviTix;
using SelvoVel.TimeSeekers;
using ValneRex.Sprites;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class TimeSeekersTests
    {
        private readonly ActivityHost _host;

        public TimeSeekersTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The right word let go over its sentence's last words, away from the blank ("____ named
        /// it Rex."), is not taken as put in the blank.
        /// </summary>
        [Fact]
        public void AWordDroppedOnTheSentenceAwayFromTheBlankIsNotPutInIt()
        {
            using (var activity = _host.Start("TimeSeekers", 1))
            {
                var stateManager = activity.StateManager;
                // Input is off until the activity turns it on (an earlier test may have left it on).
                UserInput.Disable();
                var end = DateTime.Now.AddSeconds(120);
                while (!(stateManager.State == 5 && stateManager.Interaction > 2))
                {
                    Assert.True(DateTime.Now < end, "The activity did not ask for a word within two minutes");
                    // Each story page goes on at its next-page arrow.
                    if (stateManager.State == 2 && UserInput.IsEnabled)
                    {
                        _host.Click(Field<IButtonSprite>(activity, "_storyNextPageButton").ScreenRect.Center);
                    }
                    _host.Frames(1);
                    Thread.Sleep(5);
                }

                var sentence = Field<List<BlankSentence>>(activity, "_blankSentences")[0];
                var button = Field<List<BlankButton>>(activity, "_blankButtons").First(b => b.Word == sentence.CorrectWord);
                // The sentence is 625 wide from its left end, where the blank is.
                var target = sentence.BlankCenterLocation + new Point(300, 0);
                var text = button.Text.ScreenRect.Center;
                button.Button.Location = button.Button.Location + new Point(target.X - text.X, target.Y - text.Y);
                typeof(TimeSeekers.TimeSeekers).GetMethod("WordButtonPressEnded", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, new object[] { button, null });
                _host.Frames(10);

                Assert.Equal(5, stateManager.State);
            }
        }

        private static T Field<T>(Activity activity, string name)
        {
            return (T)typeof(TimeSeekers.TimeSeekers).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
        }
    }
}
