using QuaviTix;
using UnityEngine.StandIn;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class HeldPressTests
    {
        private readonly ActivityHost _host;

        public HeldPressTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A press held while user input is off begins where it is once input is on: WordMaze
        /// turns input off for its prompt, its test presses the word during the prompt and drags
        /// it to the mazel once input is back.
        /// </summary>
        [Fact]
        public void APressHeldWhileInputIsOffBeginsOnceInputIsOn()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var word = activity.InitializeGraphic("Graphic");
                word.Location = new Point(100, 100);
                word.Dragging.IsEnabled = true;
                word.Enable();
                var began = 0;
                var ended = 0;
                word.PressBegan += (sender, args) => began++;
                word.PressEnded += (sender, args) => ended++;
                _host.Frames(2);

                activity.DisableUserInput();
                _host.MoveMouse(new Point(105, 105));
                PlayerLoop.SetMouseButton(0, true);
                _host.Frames(1);
                activity.EnableUserInput();
                _host.MoveMouse(new Point(107, 107));
                _host.Frames(1);
                _host.MoveMouse(new Point(157, 127));
                _host.Frames(1);
                PlayerLoop.SetMouseButton(0, false);
                _host.Frames(1);

                Assert.Equal(1, began);
                Assert.Equal(1, ended);
                Assert.True(word.HitTest(new Point(157, 127)));
            }
        }
    }
}
