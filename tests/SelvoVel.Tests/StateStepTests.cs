/*
 * Pins down the state manager's step rules. Each frame runs one step of the current state's
 * current interaction, and a step moves on to the next interaction unless it asks for something
 * else. Requests made within a step decide which step runs next. Most tests use TwoStates, whose
 * One step each test replaces and whose Steps list gets a "state:interaction" entry for every step
 * run. EndOfProduct covers a real activity.
 */
using System;
using System.Collections.Generic;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class StateStepTests
    {
        private readonly ActivityHost _host;

        public StateStepTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void EndOfProductStepsOneInteractionAFrame()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var interactions = new List<int>();
                for (int i = 0; i < 4; i++)
                {
                    _host.Frames(1);
                    // The interaction is read after each frame's step, so the first entry is
                    // already 1.
                    interactions.Add(activity.StateManager.Interaction);
                }

                // 0 made the background, 1 set up the nav bar, from 2 on it repeats.
                Assert.Equal(new[] { 1, 2, 2, 2 }, interactions);
                Assert.Equal(1, activity.StateManager.State);
                Assert.True(activity.NavBar.IsButtonEnabled(NavBarButton.LetsGo));
            }
        }

        [Fact]
        public void GoToStateStartsTheOtherStateAtInteractionZero()
        {
            using (var activity = _host.Start(d => new TwoStates(d)))
            {
                // Asking for state 2 during interaction 1 makes the next frame run state 2 from
                // interaction 0.
                activity.One = a => { if (a.StateManager.Interaction == 1) a.StateManager.GoToState(2); };

                _host.Frames(4);

                Assert.Equal(new[] { "1:0", "1:1", "2:0", "2:1" }, activity.Steps);
            }
        }

        [Fact]
        public void GoToInteractionAfterGoToStateInAStepStartsTheStateThere()
        {
            using (var activity = _host.Start(d => new TwoStates(d)))
            {
                // As WordATron's WordTranslation returns to the state and step it interrupted.
                activity.One = a =>
                {
                    if (a.StateManager.Interaction == 1)
                    {
                        a.StateManager.GoToState(2);
                        // The interaction asked for after the state change is kept, so state 2
                        // opens at 5 rather than 0.
                        a.StateManager.GoToInteraction(5);
                    }
                };

                _host.Frames(3);

                Assert.Equal(new[] { "1:0", "1:1", "2:5" }, activity.Steps);
            }
        }

        [Fact]
        public void AStepThatMovesOnAndAlsoRepeatsMovesOn()
        {
            using (var activity = _host.Start(d => new TwoStates(d)))
            {
                // As ActivityFrameworkTester's animation check and the client menu's wait do.
                activity.One = a =>
                {
                    if (a.StateManager.Interaction == 1) a.StateManager.GoToNextInteraction();
                    a.StateManager.RepeatInteraction();
                };

                _host.Frames(4);

                // At interaction 0 this step only repeats, so four frames never leave 1:0.
                Assert.Equal(new[] { "1:0", "1:0", "1:0", "1:0" }, activity.Steps);
                activity.One = a =>
                {
                    // When a step both moves on and repeats, the move wins: one more 1:0 runs,
                    // then the next frame runs 1:1.
                    if (a.StateManager.Interaction == 0) a.StateManager.GoToNextInteraction();
                    a.StateManager.RepeatInteraction();
                };
                _host.Frames(2);

                Assert.Equal(new[] { "1:0", "1:0", "1:0", "1:0", "1:0", "1:1" }, activity.Steps);
            }
        }

        [Fact]
        public void AStepThatWaitsAndAlsoRepeatsMovesOnAfterItsWait()
        {
            using (var activity = _host.Start(d => new TwoStates(d)))
            {
                // As Test_ComponentTester's progress timer: the activity's step waits for a
                // download, then the test's default case asks to repeat it.
                activity.One = a =>
                {
                    // Returning without a request lets interaction 0 move on to 1 by default.
                    if (a.StateManager.Interaction == 0) return;
                    // An empty wait followed by a repeat still moves on, to 1:2, and only there
                    // does the repeat hold.
                    if (a.StateManager.Interaction == 1) a.StateManager.WaitFor(new WaitEvent.EmptyWaitEvent());
                    a.StateManager.RepeatInteraction();
                };

                _host.Frames(4);

                Assert.Equal(new[] { "1:0", "1:1", "1:2", "1:2" }, activity.Steps);
            }
        }

        [Fact]
        public void AFaultyStepDoesNotStopTheLoop()
        {
            using (var activity = _host.Start(d => new TwoStates(d)))
            {
                activity.One = a =>
                {
                    // The null waits and the exception thrown at interaction 1 are all expected to
                    // leave the loop running, one interaction a frame, up to 1:2.
                    a.StateManager.WaitFor(null);
                    a.StateManager.WaitFor((WaitEvent)null);
                    if (a.StateManager.Interaction == 1) throw new InvalidOperationException("step fault");
                };

                _host.Frames(3);

                Assert.Equal(new[] { "1:0", "1:1", "1:2" }, activity.Steps);
            }
        }

        [Fact]
        public void PauseHoldsTheStateUntilResume()
        {
            using (var activity = _host.Start(d => new TwoStates(d)))
            {
                _host.Frames(1);
                // The pause comes after the first step. The three frames while paused add no
                // steps, and one frame after Resume runs 1:1.
                activity.PauseManager.Pause();
                _host.Frames(3);
                Assert.Equal(new[] { "1:0" }, activity.Steps);

                activity.PauseManager.Resume();
                _host.Frames(1);
                Assert.Equal(new[] { "1:0", "1:1" }, activity.Steps);
            }
        }
    }
}
