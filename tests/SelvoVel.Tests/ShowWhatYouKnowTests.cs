/*
 * Plays ShowWhatYouKnow data set 0 by clicking the first word whenever the activity awaits a pick,
 * until the fourth question has been answered. It then checks that that question's target word
 * "fell_asleep" is not grayed. The loop has a two-minute wall-clock limit and sleeps 5 ms after
 * each frame.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using ValneRex.Static;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class ShowWhatYouKnowTests
    {
        private readonly ActivityHost _host;

        public ShowWhatYouKnowTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Data set 0's fourth target word is "fell_asleep": picked, it stays ungrayed while the
        /// other two words are grayed.
        /// </summary>
        [Fact]
        public void ATargetWordWithAnUnderscoreIsNotGrayedWhenPicked()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(ShowWhatYouKnow.ShowWhatYouKnow);
            using (var activity = _host.Start("ShowWhatYouKnow", 0))
            {
                var stateManager = activity.StateManager;
                // Input starts disabled, and the loop clicks only while input is enabled in state
                // 1. Clicks therefore come only when the activity itself has allowed input again.
                UserInput.Disable();
                var end = DateTime.Now.AddSeconds(120);
                // Question index 3 is the fourth question, and state 3 with interaction past 1 is
                // the point the loop waits for.
                while (!((int)type.GetProperty("test_currentQuestion", flags).GetValue(activity) == 3 && stateManager.State == 3 && stateManager.Interaction > 1))
                {
                    Assert.True(DateTime.Now < end, "The fourth question was not answered within two minutes");
                    var words = (List<IText>)type.GetProperty("test_textWords", flags).GetValue(activity);
                    if (UserInput.IsEnabled && stateManager.State == 1 && words != null)
                    {
                        // The first word is the target.
                        _host.Click(words[0].ScreenRect.Center);
                    }
                    _host.Frames(1);
                    Thread.Sleep(5);
                }

                var texts = (List<IText>)type.GetProperty("test_textWords", flags).GetValue(activity);
                Assert.Equal("fell_asleep", (string)texts[0].Vars["word"]);
                Assert.False(texts[0].IsGrayed);
            }
        }
    }
}
