/*
 * Keeps every open popup in one dictionary under integer ids and removes a popup from it when that
 * popup is closed. Each Show method builds a window, attaches its button handlers, registers it
 * through AddWindow and returns the id. AddWindow also makes a Window's close button call
 * RemoveWindow. The password box and the warp dialog store their ids so that a second Show call
 * returns the open one. The warp dialog's handlers write the chosen activity and dataset back into
 * the dialog, and Warp reads them from there when WARP! is pressed. IsActive is true whenever the
 * dictionary is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using UnityEngine;
using Rect = QuaviTix.Rect;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// Keeps the popup windows that are open (texts, errors, the protected keys password box, the
    /// warp dialog, the preferences window) under ids, and acts on their buttons. A window's close
    /// button removes it.
    /// </summary>
    public class PopupWindowManager : IPopupWindowManager
    {
        private readonly IPreferences _preferences;
        private readonly IApplication _application;
        private readonly IActivityNameMap _activityNameMap;
        private readonly IActivityLoader _activityLoader;

        /// <summary>
        /// Maps each id to its window. One window can sit under several ids if it is added more
        /// than once, and RemoveWindow clears all of them.
        /// </summary>
        private readonly Dictionary<int, IWindow> _windows = new Dictionary<int, IWindow>();
        /// <summary>
        /// Ids start at 0 and go up by one on each add. A closed window's id is never handed out
        /// again, so an id a caller has kept can never point to a different window later.
        /// </summary>
        private int _nextWindowId;
        /// <summary>
        /// -1 is never a key, because ids start at 0. So the two Showing properties read false
        /// until the first dialog is added. They read false again once it is removed, even though
        /// the stored id itself is kept.
        /// </summary>
        private int _warpWindowId = -1;
        private int _passwordWindowId = -1;

        public PopupWindowManager(IPreferences preferences, IApplication application, IActivityNameMap activityNameMap, IActivityLoader activityLoader)
        {
            _preferences = preferences;
            _application = application;
            _activityNameMap = activityNameMap;
            _activityLoader = activityLoader;
        }

        public bool PasswordWindowShowing
        {
            get { return _windows.ContainsKey(_passwordWindowId); }
        }

        public bool WarpWindowShowing
        {
            get { return _windows.ContainsKey(_warpWindowId); }
        }

        /// <summary>
        /// While automation drives the program, a warp is only reported through Warped; otherwise
        /// the manager also loads the chosen activity.
        /// </summary>
        public bool Automation { get; set; }

        /// <summary>
        /// True while any popup window is open.
        /// </summary>
        public bool IsActive
        {
            get { return _windows.Count > 0; }
        }

        public event EventHandler<PopupWindowButtonClickEventArgs> Warped;

        public event EventHandler<EventArgs> ProtectedKeysActivated;

        public int ShowText(string text)
        {
            return AddWindow(TextWindow("Information", text));
        }

        public int ShowError(string error)
        {
            return AddWindow(TextWindow("Error", error));
        }

        public int ShowPasswordInfo(string text)
        {
            return AddWindow(TextWindow("Protected Keys", text));
        }

        /// <summary>
        /// Asks for the protected keys password. The first commit holds no password to check the
        /// entry against, so the box never activates the protected keys; OK only closes it.
        /// </summary>
        public int ShowPasswordBox()
        {
            // Only one password box can be open at a time. Asking again returns the open box's id.
            if (PasswordWindowShowing)
            {
                return _passwordWindowId;
            }

            var window = TextWindow("Protected Keys", "Password");
            // The field spans 80% of the window's width starting at a tenth in. It sits at half
            // height, below the label, which TextWindow places from a fifth down to 45% down.
            var passwordField = new TextField
            {
                Name = "PasswordField",
                Rect = new Rect(window.Rect.Width / 10, window.Rect.Height / 2, window.Rect.Width * 0.8, window.Rect.Height / 6),
                Enabled = true
            };
            window.Children.Add(passwordField);

            var okButton = new Button
            {
                Name = "OkButton",
                Content = new GuiContent { Text = "OK" },
                Rect = new Rect(window.Rect.Width / 10, window.Rect.Height * 0.75, window.Rect.Width / 4, window.Rect.Height / 6),
                Enabled = true
            };
            okButton.Pressed += (sender, args) => RemoveWindow(window);
            window.Children.Add(okButton);

            _passwordWindowId = AddWindow(window);
            return _passwordWindowId;
        }

        /// <summary>
        /// Opens the warp dialog on every activity the name map knows. Choosing an activity and a
        /// dataset and pressing WARP! raises Warped and, outside automation, loads that activity.
        /// </summary>
        public int ShowWarpDialog()
        {
            if (WarpWindowShowing)
            {
                return _warpWindowId;
            }

            // Names are sorted so the dialog lists them alphabetically.
            var activities = _activityNameMap.GetActivityDetails().Select(a => a.ActivityName).OrderBy(a => a).ToList();
            // Automation is read here, when the dialog is built. Warp reads it again at the moment
            // WARP! is pressed.
            var warpWindow = new WarpWindow(activities, new Rect(0, 0, Screen.width, Screen.height), Screen.width, Screen.height, Automation);

            // The chosen activity is kept on the dialog itself, so Warp can read it from there
            // without any extra state in the manager.
            warpWindow.ActivityButtonPressed += (sender, args) => warpWindow.ActivityToWarpTo = args.Activity;
            warpWindow.ActivityFieldChanged += (sender, args) => warpWindow.ActivityToWarpTo = args.CurrentText;
            warpWindow.DatasetFieldChanged += (sender, args) => SetDataSet(warpWindow, args.CurrentText);
            // Every trailing 'x' is trimmed before parsing, so a button labelled "2x" gives
            // dataset 2.
            warpWindow.DatasetButtonPressed += (sender, args) => SetDataSet(warpWindow, args.Activity.TrimEnd('x'));
            warpWindow.WarpButtonPressed += (sender, args) => Warp(warpWindow);
            warpWindow.WireUpEvents();

            _warpWindowId = AddWindow(warpWindow);
            return _warpWindowId;
        }

        public int ShowPreferencesWindow()
        {
            // This has no single-instance guard, so each call opens and registers another
            // preferences window.
            var preferencesWindow = new PreferencesWindow(_preferences, new Rect(0, 0, Screen.width, Screen.height), Screen.width, Screen.height, _application);
            preferencesWindow.SaveButton.Pressed += (sender, args) => SavePreferences(preferencesWindow);
            preferencesWindow.ClearPreferencesButton.Pressed += (sender, args) => ClearPreferences(preferencesWindow);
            return AddWindow(preferencesWindow);
        }

        public int AddWindow(IWindow window)
        {
            // Post-increment: the first window gets id 0 and the counter moves to 1.
            var id = _nextWindowId++;
            _windows.Add(id, window);

            // Only a concrete Window with a close button gets the auto-remove handler. Any other
            // IWindow must be removed by its caller.
            var closable = window as Window;
            if (closable != null && closable.CloseButton != null)
            {
                closable.CloseButton.Pressed += (sender, args) => RemoveWindow(closable);
            }

            return id;
        }

        public void RemoveWindow(IWindow window)
        {
            // The matching ids are copied to a list first, because removing from a Dictionary
            // while enumerating it throws.
            foreach (var id in _windows.Where(w => w.Value == window).Select(w => w.Key).ToList())
            {
                _windows.Remove(id);
            }
        }

        public void RemoveWindowByID(int id)
        {
            _windows.Remove(id);
        }

        public IWindow GetWindowByID(int id)
        {
            IWindow window;
            // An unknown or already removed id gives null, not an exception.
            return _windows.TryGetValue(id, out window) ? window : null;
        }

        private static Window TextWindow(string title, string text)
        {
            // Screen.width and Screen.height are ints, so these divisions truncate. For example,
            // 1024x768 gives a window at 256,256 that is 512 wide and 256 tall.
            var window = new Window
            {
                Content = new GuiContent { Text = title },
                Rect = new Rect(Screen.width / 4, Screen.height / 3, Screen.width / 2, Screen.height / 3),
                Enabled = true
            };
            // The close button is a square whose side is a twentieth of the window's width, placed
            // 92.5% of the way across, so its right edge sits at 97.5%.
            window.CloseButton.Rect = new Rect(window.Rect.Width * 0.925, 0, window.Rect.Width / 20, window.Rect.Width / 20);
            window.Children.Add(new Label
            {
                Content = new GuiContent { Text = text },
                Rect = new Rect(window.Rect.Width / 10, window.Rect.Height / 5, window.Rect.Width * 0.8, window.Rect.Height / 4),
                Enabled = true
            });
            return window;
        }

        private static void SetDataSet(WarpWindow warpWindow, string text)
        {
            int dataSet;
            // Text that does not parse gives -1, which keeps WARP! disabled. For example, "12"
            // with an activity chosen enables the button, while "" or "abc" disables it.
            warpWindow.DataSetToWarpTo = int.TryParse(text, out dataSet) ? dataSet : -1;
            warpWindow.WarpButton.Enabled = !string.IsNullOrEmpty(warpWindow.ActivityToWarpTo) && warpWindow.DataSetToWarpTo >= 0;
        }

        private void Warp(WarpWindow warpWindow)
        {
            var activitySpecific = new Dictionary<string, string>();
            // At most one activity-specific key and value pair is sent, and only when the key
            // field is not empty.
            if (!string.IsNullOrEmpty(warpWindow.ActivitySpecificKeyField.Text))
            {
                activitySpecific[warpWindow.ActivitySpecificKeyField.Text] = warpWindow.ActivitySpecificValueField.Text;
            }

            int timesThrough = 0;
            if (warpWindow.TimesThroughField != null)
            {
                // If the text does not parse, TryParse leaves timesThrough at 0.
                int.TryParse(warpWindow.TimesThroughField.Text, out timesThrough);
            }

            // WindowId is read from _warpWindowId here, before RemoveWindow runs. The stored field
            // is not cleared by the removal either way.
            var args = new PopupWindowButtonClickEventArgs
            {
                Activity = warpWindow.ActivityToWarpTo,
                DataSet = warpWindow.DataSetToWarpTo,
                WindowId = _warpWindowId,
                ActivitySpecific = activitySpecific,
                TimesThrough = timesThrough,
                AutomationInterruptMedia = warpWindow.AutomationInterruptMediaModeCheckBox != null && warpWindow.AutomationInterruptMediaModeCheckBox.Checked
            };

            // The dialog is removed before Warped is raised, so handlers already see
            // WarpWindowShowing as false and can open a new dialog.
            RemoveWindow(warpWindow);
            Warped.RaiseEvent(this, args);

            if (!Automation)
            {
                // Outside automation, the activity and dataset carried in the event args are
                // loaded right away.
                _activityLoader.GetNextActivity(args.Activity, args.DataSet, false, args.ActivitySpecific, null, args.TimesThrough);
            }
        }

        private void SavePreferences(PreferencesWindow window)
        {
            _preferences.SetString("EngineAddress_sync", window.EngineAddress.Text);
            _preferences.SetString("CloudSiteCode_sync", window.CloudSiteCode.Text);
            // Each list is expected to have a valid selection. A SelectedIndex outside Options
            // throws before the remaining keys are saved and before the window closes.
            _preferences.SetString("CachingMode", window.CachingModeList.Options[window.CachingModeList.SelectedIndex].Item1.ToString());
            _preferences.SetString("MenuModeStudentL1", window.MenuLanguageList.Options[window.MenuLanguageList.SelectedIndex].Item1.ToString());
            _preferences.SetString("ProductFeature", window.ProductModeList.Options[window.ProductModeList.SelectedIndex].Item1.ToString());
            _preferences.SetString("MenuModeStudentLanguageSupportOptions", window.MenuSupportList.Options[window.MenuSupportList.SelectedIndex].Item1.ToString());
            _preferences.SetString("AlternateProduct", window.AlternateProduct.Text);
            _preferences.SetString("HeartbeatInterval", window.HeartbeatTextField.Text);
            _preferences.SetString("Sequence", window.SequenceTextField.Text);
            _preferences.SetBoolean("EnableHttps", window.EnableHttps.Checked);
            _preferences.SetBoolean("DebugLogging", window.DebugLogging.Checked);
            _preferences.SetBoolean("AdaptiveStreamingEnabled_sync", window.AdaptiveStreaming.Checked);
            _preferences.SetBoolean("UseUnitBasedSequence", window.UnitBasedSequencer.Checked);
            RemoveWindow(window);
        }

        /// <summary>
        /// Deletes every preference the preferences window shows, then closes it.
        /// </summary>
        private void ClearPreferences(PreferencesWindow window)
        {
            // This array must list the same keys that SavePreferences writes, or Clear will leave
            // some saved values behind.
            foreach (var key in PreferencesWindowKeys)
            {
                _preferences.DeleteKey(key);
            }
            RemoveWindow(window);
        }

        private static readonly string[] PreferencesWindowKeys =
        {
            "EngineAddress_sync", "CloudSiteCode_sync", "CachingMode", "MenuModeStudentL1", "ProductFeature",
            "MenuModeStudentLanguageSupportOptions", "AlternateProduct", "HeartbeatInterval", "Sequence", "EnableHttps",
            "DebugLogging", "AdaptiveStreamingEnabled_sync", "UseUnitBasedSequence"
        };
    }
}
