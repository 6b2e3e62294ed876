using System;
using System.Collections.Generic;
using System.Reflection;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Media;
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
            var explained = typeof(MapItOut.MapItOut).GetField("_explained", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("MapItOut", 1))
            {
                PressPieceWhenTakingInput(activity, 200, 2);

                Assert.Equal(210, activity.StateManager.State);
                Assert.Equal(new[] { false, false, true, false, false }, (bool[])explained.GetValue(activity));
            }
        }

        /// <summary>
        /// While the story map waits for a piece to answer (state 400), a press on a piece opens its
        /// test screen and waits for the answer (state 500, whose prompt is the pressed piece's).
        /// </summary>
        [Fact]
        public void APressedPieceInTheAnswerRoundOpensItsTestScreen()
        {
            var testingBackground = typeof(MapItOut.MapItOut).GetField("_testingBackground", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("MapItOut", 1))
            {
                PressPieceWhenTakingInput(activity, 200, 0);
                activity.StateManager.GoToState(400);
                PressPieceWhenTakingInput(activity, 400, 3);

                Assert.Equal(500, activity.StateManager.State);
                Assert.True(((IGraphic)testingBackground.GetValue(activity)).Visible);
            }
        }

        /// <summary>
        /// A timeline clip that has a Spanish version as well as its English one is loaded as
        /// narration.
        /// </summary>
        [Fact]
        public void AMiscClipWithASpanishVersionLoadsAsNarration()
        {
            var ismqAudios = typeof(MapItOut.MapItOut).GetField("_ismqAudios", BindingFlags.Instance | BindingFlags.NonPublic);
            var loadMiscAudio = typeof(MapItOut.MapItOut).GetMethod("LoadMiscAudio", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("MapItOut", 1))
            {
                var audios = activity.MediaSet.Audios;
                audios[new AudioLookup("ISMQ_35", Language.Spanish)] = audios[new AudioLookup("ISMQ_35", Language.English)];
                loadMiscAudio.Invoke(activity, new object[] { new[] { 35 } });

                Assert.Equal(AudioType.NARRATION, ((Dictionary<int, IAudio>)ismqAudios.GetValue(activity))[35].AudioType);
            }
        }

        /// <summary>
        /// Waits until the state takes input (from its interaction 2 on, after its prompt), then
        /// clicks the middle of the small piece of that index.
        /// </summary>
        private void PressPieceWhenTakingInput(Activity activity, int state, int index)
        {
            var end = DateTime.Now.AddSeconds(30);
            while (!(activity.StateManager.State == state && activity.StateManager.Interaction > 1) && DateTime.Now < end)
            {
                _host.Frames(1);
            }

            var pieces = typeof(MapItOut.MapItOut).GetField("_smallPieces", BindingFlags.Instance | BindingFlags.NonPublic);
            var piece = ((IGraphic[])pieces.GetValue(activity))[index];
            _host.Click(new Point(piece.ScreenX + piece.Width / 2, piece.ScreenY + piece.Height / 2));
            _host.Frames(1);
        }
    }
}
