/*
 * Drives the TextTypes activity through real clicks to check how the hint behaves in the second
 * sort. The helpers retry a press every frame until the activity's state machine reaches a target
 * state, with a one-minute limit. Sprites are found by reading the activity's non-public test_
 * properties through reflection.
 */
using System;
using System.Reflection;
using System.Threading;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// Tests in the "ActivityHost" collection share the host passed to the constructor, and xUnit
    /// runs them one after another.
    /// </summary>
    [Collection("ActivityHost")]
    public class TextTypesTests
    {
        private readonly ActivityHost _host;

        public TextTypesTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A wrong shelf in the first sort, the right one after the hint, then a wrong shelf in the
        /// second sort: the hint lights and enables only the second sort's right shelf (information),
        /// not the first sort's (literature).
        /// </summary>
        [Fact]
        public void TheSecondSortsHintEnablesOnlyItsRightShelf()
        {
            using (var activity = _host.Start("TextTypes"))
            {
                var stateManager = activity.StateManager;
                // PressUntil presses only while UserInput.IsEnabled, so from here on each press
                // waits until the activity turns input back on.
                UserInput.Disable();
                Press(activity, "test_litBook1", 3);
                Press(activity, "test_litBook2", 5);
                Press(activity, "test_internet", 6);
                Press(activity, "test_newspaper", 7);
                Press(activity, "test_textbook", 8);
                // A fixed screen point is clicked until the activity reaches state 9.
                PressUntil(() => _host.Click(new Point(431, 546)), () => stateManager.State == 9);
                // Following the summary's order, these presses give the wrong shelf and then the
                // right one in the first sort. The wait lets the second sort start, and the last
                // press is its wrong shelf.
                Press(activity, "test_infoShelf", 11);
                Press(activity, "test_litShelf", 10);
                _host.RunUntil(() => stateManager.State == 9 && stateManager.Interaction > 3);
                Press(activity, "test_litShelf", 11);
                var litShelf = Sprite(activity, "test_litShelf");
                var infoShelf = Sprite(activity, "test_infoShelf");
                // The hint may enable the shelf some frames after the state changes, so the test
                // keeps running frames until infoShelf is enabled.
                _host.RunUntil(() => stateManager.Interaction > 2 && infoShelf.IsEnabled);

                Assert.True(infoShelf.IsEnabled);
                Assert.False(litShelf.IsEnabled);
            }
        }

        /// <summary>
        /// The sprite is looked up again on every try because it can be null or disabled until the
        /// activity shows it. The click lands on the centre of its screen rectangle.
        /// </summary>
        private void Press(Activity activity, string sprite, int state)
        {
            PressUntil(() =>
            {
                var graphic = Sprite(activity, sprite);
                if (graphic != null && graphic.IsEnabled) _host.Click(graphic.ScreenRect.Center);
            }, () => activity.StateManager.State == state);
        }

        /// <summary>
        /// The done check runs before each press, so a state that is already reached causes no
        /// click. Each pass advances one frame and sleeps 5 ms, and after 60 seconds the assert
        /// fails the test.
        /// </summary>
        private void PressUntil(Action press, Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "The activity did not get there within a minute");
                if (UserInput.IsEnabled)
                {
                    press();
                }
                _host.Frames(1);
                Thread.Sleep(5);
            }
        }

        private static IGraphic Sprite(Activity activity, string name)
        {
            // The named non-public instance property on TextTypes.TextTypes is read from the
            // running activity and cast to IGraphic.
            return (IGraphic)typeof(TextTypes.TextTypes).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
        }
    }
}
