/*
 * Drives the FrasesDeLugarPrueba activity with simulated mouse input. Private test_ properties,
 * read by reflection, give the right item, its own place and the other places. RunUntil waits on
 * the state manager's state and interaction between steps. The last assert checks that the state
 * is still 6 after the tap.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaviTix;
using SelvoVel.FrasesDeLugarPrueba;
using UnityEngine.StandIn;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class FrasesDeLugarPruebaTests
    {
        private readonly ActivityHost _host;

        public FrasesDeLugarPruebaTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The right item dropped on another item's place, then tapped (pressed and let go where it
        /// lies): the tap sends it back and counts no second wrong place, so the forced placement
        /// (state 7) does not start.
        /// </summary>
        [Fact]
        public void ATapOnTheRightItemAfterAWrongPlaceCountsNoWrongPlace()
        {
            using (var activity = _host.Start("FrasesDeLugarPrueba"))
            {
                var stateManager = activity.StateManager;
                // Waits until input is enabled, which the drag that follows relies on to be
                // received.
                _host.RunUntil(() => stateManager.State == 3 && stateManager.Interaction > 2 && UserInput.IsEnabled);
                var item = Property<TargetItem>(activity, "test_correctItem");
                var correctHotspot = Property<Hotspot>(activity, "test_correctHotspot");
                // The wrong place is the first hotspot that isn't the correct one, so the list
                // must hold at least two hotspots or First throws.
                var wrongPlace = Property<List<Hotspot>>(activity, "test_hotspots").First(h => h != correctHotspot);

                Drag(item.TargetGraphic.ScreenRect.Center, wrongPlace.HotspotGraphic.ScreenRect.Center);
                // A drop on another item's place is expected to bring the activity to state 6 at
                // interaction 5, with input back on before the tap.
                _host.RunUntil(() => stateManager.State == 6 && stateManager.Interaction == 5 && UserInput.IsEnabled);
                Assert.Equal(6, stateManager.State);

                _host.Click(item.TargetGraphic.ScreenRect.Center);
                // Frames run while the state stays 6; if the state changes, the assert below
                // reports the state it reached.
                _host.RunUntil(() => stateManager.State != 6, 3);

                Assert.Equal(6, stateManager.State);
            }
        }

        /// <summary>
        /// Presses at from and runs one frame so the press registers there. It then moves in ten
        /// equal steps with a frame each and releases at to. From (100, 200) to (200, 300), the
        /// pointer passes (110, 210), (120, 220) and so on, and lands exactly on (200, 300) at step
        /// 10.
        /// </summary>
        private void Drag(Point from, Point to)
        {
            _host.MoveMouse(from);
            PlayerLoop.SetMouseButton(0, true);
            _host.Frames(1);
            for (int i = 1; i <= 10; i++)
            {
                _host.MoveMouse(new Point(from.X + (to.X - from.X) * i / 10, from.Y + (to.Y - from.Y) * i / 10));
                _host.Frames(1);
            }
            PlayerLoop.SetMouseButton(0, false);
            _host.Frames(1);
        }

        /// <summary>
        /// Reads a non-public instance property declared on FrasesDeLugarPrueba, so activity must
        /// be of that type. A wrong name makes GetProperty return null and the call throw a
        /// NullReferenceException.
        /// </summary>
        private static T Property<T>(Activity activity, string name)
        {
            return (T)typeof(FrasesDeLugarPrueba.FrasesDeLugarPrueba).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
        }
    }
}
