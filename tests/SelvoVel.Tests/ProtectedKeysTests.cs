/*
 * Tests ProtectedKeysManager by raising protected-key actions from a stub input controller. The
 * stub's ProtectedKeys event calls the manager's handler at once, so each Press is handled before
 * it returns. The global Persistent.ProtectedKeysEnabled flag is saved before the test and
 * restored afterwards.
 */
using System;
using System.Collections.Generic;
using SelvoVel.PopupWindow;
using Uniject;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    public class ProtectedKeysTests
    {
        /// <summary>
        /// With the protected keys on, the replay key raises ReplayActivity and the activity skip
        /// key ActivitySkipped.
        /// </summary>
        [Fact]
        public void TheReplayKeyReplaysAndTheSkipKeySkips()
        {
            var keys = new KeyPresses();
            // The popup window manager is built with nulls; only the key handling is exercised
            // here.
            var protectedKeysManager = new ProtectedKeysManager(keys, new PopupWindowManager(null, null, null, null), null);
            var raised = new List<string>();
            protectedKeysManager.ReplayActivity += (s, e) => raised.Add("replay");
            protectedKeysManager.ActivitySkipped += (s, e) => raised.Add("skip");
            var wasEnabled = Persistent.ProtectedKeysEnabled;
            try
            {
                protectedKeysManager.IsEnabled = true;

                keys.Press(ProtectedKeyAction.Replay);
                keys.Press(ProtectedKeyAction.ActivitySkip);
            }
            finally
            {
                // The static flag is restored whatever setting IsEnabled did to it, so other tests
                // see the value they started with.
                Persistent.ProtectedKeysEnabled = wasEnabled;
            }

            // The handlers run synchronously inside Press, so the list follows the order of the
            // presses.
            Assert.Equal(new[] { "replay", "skip" }, raised);
        }

        /// <summary>
        /// An input controller that gives the protected keys pressed.
        /// </summary>
        private class KeyPresses : IInputController
        {
            /// <summary>
            /// These accessors drop any subscription, so pointer input never reaches the manager.
            /// </summary>
            public event EventHandler<InputControllerEventArgs> InputBegan { add { } remove { } }

            public event EventHandler<InputControllerEventArgs> InputPressMoved { add { } remove { } }

            public event EventHandler<InputControllerEventArgs> InputEnded { add { } remove { } }

            public event EventHandler<InputControllerEventArgs> InputMoved { add { } remove { } }

            public event EventHandler<ProtectedKeysEventArgs> ProtectedKeys;

            public void Press(ProtectedKeyAction action)
            {
                // The event is raised with no null check, so Press needs the manager to have
                // subscribed to ProtectedKeys when it was constructed.
                ProtectedKeys(this, new ProtectedKeysEventArgs(action));
            }
        }
    }
}
