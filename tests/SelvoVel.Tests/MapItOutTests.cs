using System;
using System.Reflection;
using QuaviTix;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class MapItOutTests
    {
        private readonly ActivityHost _host;

        public MapItOutTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// While the story map waits for a piece to explain (state 200), a press on a piece explains
        /// that piece (state 210).
        /// </summary>
        [Fact]
        public void APressedPieceIsExplained()
        {
            var type = typeof(MapItOut.MapItOut);
            var pieces = type.GetField("_smallPieces", BindingFlags.Instance | BindingFlags.NonPublic);
            var explained = type.GetField("_explained", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("MapItOut", 1))
            {
                // State 200 takes input from its interaction 2 on, after the intro's videos.
                var end = DateTime.Now.AddSeconds(30);
                while (!(activity.StateManager.State == 200 && activity.StateManager.Interaction > 1) && DateTime.Now < end)
                {
                    _host.Frames(1);
                }

                var piece = ((IGraphic[])pieces.GetValue(activity))[2];
                _host.Click(new Point(piece.ScreenX + piece.Width / 2, piece.ScreenY + piece.Height / 2));
                _host.Frames(1);

                Assert.Equal(210, activity.StateManager.State);
                Assert.Equal(new[] { false, false, true, false, false }, (bool[])explained.GetValue(activity));
            }
        }
    }
}
