using System;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Static;
using Uniject;

namespace SelvoVel
{
    /// <summary>
    ///     This manager handles enabling and disabling the use of protected keys and relaying their activation.
    /// </summary>
    public class ProtectedKeysManager : IProtectedKeysManager
    {
        private readonly PopupWindow.PopupWindowManager _popupWindowManager;
        private readonly IPreferences _preferences;
        private bool _isEnabled;

        public ProtectedKeysManager(IInputController inputController, PopupWindow.PopupWindowManager popupWindowManager, IPreferences preferences)
        {
            _popupWindowManager = popupWindowManager;
            _preferences = preferences;
            // Enabling happens here, when the popup manager reports that protected keys were
            // activated. The Activate key itself only opens the password box.
            _popupWindowManager.ProtectedKeysActivated += (sender, args) => IsEnabled = true;

            inputController.ProtectedKeys += ProtectedKeys;
        }

        /// <inheritdoc />
        public event EventHandler<ProtectedKeysToggledEventArgs> Toggled;

        /// <inheritdoc />
        public event EventHandler<ProtectedKeysEventArgs> ActivitySkipped;

        /// <inheritdoc />
        public event EventHandler<ProtectedKeysEventArgs> ReplayActivity;


        /// <inheritdoc />
        public event EventHandler Interrupted;

        /// <inheritdoc />
        public event EventHandler TimedOut;

        /// <inheritdoc />
        public event EventHandler DebugStatusToggled;


        /// <summary>
        ///     Returns the current state of the protected keys.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            // Toggled is raised before _isEnabled is stored, so a handler that reads IsEnabled
            // still sees the old value. The persistent copy is written on every set, even when the
            // value is unchanged.
            set
            {
                // Raise only when the value changes
                if (_isEnabled != value)
                {
                    Toggled.RaiseEvent(this, new ProtectedKeysToggledEventArgs { NewValue = value });
                }
                _isEnabled = value;
                Persistent.ProtectedKeysEnabled = value;
            }

        }

        /// <summary>
        /// Flag that protected keys will only allow the simple preferences panel to be shown
        /// </summary>
        public bool IsSimplePreferencesEnabled { get; set; }

        /// <summary>
        ///     Every time the protected keys are triggered, this method is called to handle the activation.
        /// </summary>
        private void ProtectedKeys(object sender, ProtectedKeysEventArgs protectedKeysEventArgs)
        {
            // do not allow key activation in the simple preferences panel
            if (IsSimplePreferencesEnabled)
            {
                return;
            }

            // Activate/deactivate the protected keys.
            if (protectedKeysEventArgs.Action == ProtectedKeyAction.Activate)
            {
                if (!IsEnabled) _popupWindowManager.ShowPasswordBox();
                else DisableProtectedKeys();
                return;
            }

            // Other protected keys are only active if enabled.
            if (IsEnabled)
            {
                switch (protectedKeysEventArgs.Action)
                {
                    case ProtectedKeyAction.Skip:
                        Interrupted.RaiseEvent(this, new EventArgs());
                        break;
                    case ProtectedKeyAction.Replay:
                        ReplayActivity.RaiseEvent(this, protectedKeysEventArgs);
                        break;
                    case ProtectedKeyAction.Warp:
                        _popupWindowManager.ShowWarpDialog();
                        break;
                    case ProtectedKeyAction.TimeoutResponder:
                        TimedOut.RaiseEvent(this, new EventArgs());
                        break;
                    case ProtectedKeyAction.TabletPreferencesMenu:
                        _popupWindowManager.ShowPreferencesWindow();
                        break;
                    case ProtectedKeyAction.DebugMode:
                        DebugStatusToggled.RaiseEvent(this, new EventArgs());
                        break;
                    case ProtectedKeyAction.LogOnScreen:
                        // Flips the stored on-screen log setting each time the key is pressed.
                        _preferences.SetBoolean("LogOnScreen", !_preferences.GetBoolean("LogOnScreen"));
                        break;
                    case ProtectedKeyAction.ActivitySkip:
                        ActivitySkipped.RaiseEvent(this, protectedKeysEventArgs);
                        break;
                    default:
                        break;
                }
            }
        }

        internal void DisableProtectedKeys()
        {
            IsEnabled = false;
            _popupWindowManager.ShowPasswordInfo("Disabled Protected Keys");
        }

        internal void EnableProtectedKeys()
        {
            IsEnabled = true;
            _popupWindowManager.ShowPasswordInfo("Enabled Protected Keys");
        }
    }
}
