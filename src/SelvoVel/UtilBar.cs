/*
 * Builds a utility navigation bar on top of NavBar. The base receives Retry and NextActivity
 * through StandardUtilBarButtons, SetUpUtilBarButtons adds six more buttons and wires every press,
 * and the background and each button start at half opacity. Visibility follows
 * ProtectedKeysManager: when it is enabled and simple preferences are off, the bar is shown and
 * its buttons enabled, and its Toggled event later shows or hides the bar. Presses raise the base
 * LetsGoButtonPressed event, interrupt the StateManager, reload the current activity, open popup
 * windows, or flip the "LogOnScreen" preference. The tri-state _showing field gates several
 * presses and decides where Resize places the bar.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Framework;
using SelvoVel.PopupWindow;
using SelvoVel.Sprites;
using QuaviTix;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;

namespace SelvoVel
{
    public class UtilBar : NavBar, IUtilBar
    {
        /// <summary>
        /// The background and every button are set to this value in the constructor.
        /// </summary>
        private const double DEFAULT_OPACITY = 0.5;

        private readonly PopupWindowManager _popupWindowManager;
        private readonly ProtectedKeysManager _protectedKeysManager;
        /// <summary>
        /// Created lazily by ToggleDebugStatusWindow and null until then, which is why hiding and
        /// Dispose check it first.
        /// </summary>
        private DebugStatusWindow _debugStatusWindow;
        private readonly StateManager _stateManager;
        private readonly RectangleFactory _rectangleFactory;
        private readonly TextFactory _textFactory;
        private readonly ISequenceDataProvider _sequenceDataProvider;
        private readonly IAuthenticationInfo _authenticationInfo;
        private readonly IPreferences _preferences;
        private readonly IActivityLoader _activityLoader;

        /// <summary>
        /// SetUpUtilBarButtons indexes _buttons for these two without creating them, so they must
        /// already exist once the base constructor, which receives this list, has run.
        /// </summary>
        public static readonly List<NavBarButton> StandardUtilBarButtons = new List<NavBarButton> { NavBarButton.Retry, NavBarButton.NextActivity };

        public UtilBar(GraphicFactory graphicFactory, ButtonFactory buttonFactory, RectangleFactory rectangleFactory, TextFactory textFactory, GlobalMediaContainer globalMediaContainer, PopupWindowManager popupWindowManager, ProtectedKeysManager protectedKeysManager, StateManager stateManager, ISequenceDataProvider sequenceDataProvider, IAuthenticationInfo authenticationInfo, IPreferences preferences, IActivityLoader activityLoader) : base(graphicFactory, buttonFactory, globalMediaContainer, StandardUtilBarButtons, false)
        {
            _rectangleFactory = rectangleFactory;
            _textFactory = textFactory;
            _sequenceDataProvider = sequenceDataProvider;
            _authenticationInfo = authenticationInfo;
            _preferences = preferences;
            _activityLoader = activityLoader;
            _popupWindowManager = popupWindowManager;
            _protectedKeysManager = protectedKeysManager;
            _stateManager = stateManager;
            // Both subscriptions are removed in Dispose.
            _protectedKeysManager.Toggled += ProtectedKeysManager_OnToggled;
            _protectedKeysManager.DebugStatusToggled += DebugStatusWindow_OnToggled;

            Y = 0;

            NavBarBackground.Pressed += UtilBarBackgroundPressed;
            NavBarBackground.SpriteController.Name = "Sprite_UtilBar_Background";
            NavBarBackground.Y = Y;

            // The buttons have to be created before the loop below, so the six custom buttons are
            // also faded and have their depressed image hidden.
            SetUpUtilBarButtons();
            NavBarBackground.Opacity = DEFAULT_OPACITY;
            
            foreach(var button in _buttons.Values)
            {
                button.Opacity = DEFAULT_OPACITY;
                button.ButtonDepressed.Visible = false;
            }
            // The bar starts shown only when protected keys are enabled and simple preferences are
            // not. The debug window is reopened if Persistent records that it was showing.
            if (_protectedKeysManager.IsEnabled && !_protectedKeysManager.IsSimplePreferencesEnabled)
            {
                LegacyShow(initial: true, useTransition: false);
                EnableUtilBarButtons();

                if (Persistent.DebugStatusWindowShowing)
                {
                    ToggleDebugStatusWindow();
                }
            }

            NavBarBackground.SetLayer(SpriteConstants.UILayer);
        }

        /// <summary>
        /// Resize uses this offscreen X when _showing is null.
        /// </summary>
        protected override double NavbarHiddenX
        {
            get
            {
                return SpriteConstants.OffscreenLocation.X;
            }
        }

        /// <summary>
        /// The bar is shown only when the toggle turned on and simple preferences are off. Every
        /// other case, including turning on while simple preferences are enabled, hides the bar and
        /// any debug window that has been created.
        /// </summary>
        private void ProtectedKeysManager_OnToggled(object sender, ProtectedKeysToggledEventArgs e)
        {
            //if toggled off, hide everything
            if (e.NewValue && !_protectedKeysManager.IsSimplePreferencesEnabled)
            {
                LegacyShow(initial: false, useTransition: false);
                EnableUtilBarButtons();
            }
            else
            {
                LegacyHide(useTransition: false);
                if (_debugStatusWindow != null)
                {
                    _debugStatusWindow.Hide();
                }
            }
        }

        private void DebugStatusWindow_OnToggled(object sender, EventArgs e)
        {
            ToggleDebugStatusWindow();
        }

        /// <summary>
        /// Raises the same CompletedActivity skip as the NaturallyCompleteThisActivity button, but
        /// without its check of _showing.
        /// </summary>
        private void WarpToMuseum(object sender, PressEventArgs e)
        {
            RaiseLetsGoButtonPressed(sender, new LetsGoButtonPressedEventArgs(e, SkipType.CompletedActivity));
        }

        private void UtilBarBackgroundPressed(object sender, PressEventArgs e)
        {
            // A null _showing counts as showing. With null or true, a press on the background
            // hides the bar with a transition, and with false it shows the bar without one.
            if (_showing ?? true)
            {
                LegacyHide(useTransition: true);
            }
            else
            {
                LegacyShow(initial: false, useTransition: false);
            }
        }

        /// <summary>
        /// Returns a fresh list holding the same two buttons as StandardUtilBarButtons.
        /// </summary>
        private List<NavBarButton> GetStandardUtilBarButtons()
        {
            return new List<NavBarButton> 
            { 
                NavBarButton.Retry,
                NavBarButton.NextActivity
            };
        }

        protected void SetUpUtilBarButtons()
        {
            CreateLetsGoWithIncorrectButton();
            CreateWarpAndPlayAgainButton();
            CreateWarpCustomButton();
            CreatePreferencesCustomButton();
            CreateOnScreenLogCustomButton();
            CreateDebugStatusCustomButton();

            foreach (var button in GetStandardUtilBarButtons())
            {
                var buttonSprite = _buttons[button];

                switch (button)
                {
                    case NavBarButton.Retry:
                        buttonSprite.Pressed += (s, e) =>
                                                                {
                                                                    // Retry interrupts the state manager only while the
                                                                    // bar is fully showing. Presses while it is
                                                                    // minimized or hidden do nothing, whereas
                                                                    // NextActivity below has no such check.
                                                                    if (_showing != null && _showing == true)
                                                                    {
                                                                        _stateManager.Interrupt();
                                                                    }
                                                                };
                        break;

                    case NavBarButton.NextActivity:
                        buttonSprite.Pressed += (s, e) => RaiseLetsGoButtonPressed(s, new LetsGoButtonPressedEventArgs(e, SkipType.ThisActivity));
                        break;
                }
            }
        }

        /// <summary>
        /// Warp is enabled only when no student is logged in, and NaturallyCompleteThisActivity is
        /// enabled for a student and disabled otherwise. OnScreenLog, DebugFlyout and
        /// WarpAndPlayAgain are not changed here.
        /// </summary>
        public void EnableUtilBarButtons()
        {
            EnableButton(NavBarButton.Retry, false);
            EnableButton(NavBarButton.NextActivity, false);

            if (!_authenticationInfo.IsStudentLoggedIn) //since classmode does not support warps, do not provide button to do so
            {
                EnableButton(NavBarButton.WarpButton, false);
            }

            EnableButton(NavBarButton.Preferences, false);

            if (_authenticationInfo.IsStudentLoggedIn)
            {
                EnableButton(NavBarButton.NaturallyCompleteThisActivity, false);
            }
            else
            {
                DisableButton(NavBarButton.NaturallyCompleteThisActivity, true);
            }
        }

        /// <summary>
        /// Collects the normal and depressed image of every button in _buttons, including the two
        /// standard ones. Highlighted images are not included.
        /// </summary>
        public override List<IDownloadable> GetSpritesUsed()
        {
            var list = new List<IDownloadable>();
            foreach (var button in _buttons.Values)
            {
                list.Add(button.ButtonNormal);
                list.Add(button.ButtonDepressed);
            }
            return list;
        }

        #region Button Pressed Methods

        public void CreateLetsGoWithIncorrectButton()
        {
            // These graphic names come from the enum through the base helpers, while the other
            // custom buttons use literal names and pass no highlighted graphic.
            var buttonNormalName = BuildGraphicName(NavBarButton.NaturallyCompleteThisActivity);
            var buttonHighlightedName = BuildHighlightedGraphicName(NavBarButton.NaturallyCompleteThisActivity);
            var buttonDepressedName = BuildDepressedGraphicName(NavBarButton.NaturallyCompleteThisActivity);
            var button = ButtonFactory.Create(MediaSetGlobal, buttonNormalName, buttonHighlightedName, buttonDepressedName, NavBarBackground);
            button.Y = ButtonY;

            button.Pressed += (s, e) => 
                                    {
                                        // Presses count only while _showing is true, so the same
                                        // event cannot be raised from a minimized or hidden bar.
                                        if (_showing != null && _showing == true)
                                        {
                                            RaiseLetsGoButtonPressed(s, new LetsGoButtonPressedEventArgs(e, SkipType.CompletedActivity));
                                        }
                                    };

            _buttons.Add(NavBarButton.NaturallyCompleteThisActivity, button);
        }

        public void CreateWarpAndPlayAgainButton()
        {
            //create the "Warp and play again" button
            var buttonNormalName = "NavBar_PlayAgain";
            var buttonDepressedName = "NavBar_PlayAgain_Depressed";
            var button = ButtonFactory.Create(MediaSetGlobal, buttonNormalName, null, buttonDepressedName, NavBarBackground);
            button.Y = ButtonY;
            button.Pressed += WarpAndPlayAgainButton_Pressed;
            _buttons.Add(NavBarButton.WarpAndPlayAgain, button);
        }

        private void CreateWarpCustomButton()
        {
            const NavBarButton warpButton = NavBarButton.WarpButton;
            const string warpButtonNormalName = "NavBar_Warp";
            var buttonDepressedName = warpButtonNormalName + "_Depressed";
            var button = ButtonFactory.Create(MediaSetGlobal, warpButtonNormalName, null, buttonDepressedName, NavBarBackground);
            button.Y = ButtonY;
            button.Pressed += WarpButton_Pressed;
            _buttons.Add(warpButton, button);
        }

        private void CreatePreferencesCustomButton()
        {
            const string buttonNormalName = "NavBar_Gear";
            const string buttonDepressedName = "NavBar_Gear_Depressed";
            var button = ButtonFactory.Create(MediaSetGlobal, buttonNormalName, null, buttonDepressedName, NavBarBackground);
            button.Y = ButtonY;
            button.Pressed += PreferencesButton_Pressed;
            _buttons.Add(NavBarButton.Preferences, button);
        }

        private void CreateOnScreenLogCustomButton()
        {
            const string buttonNormalName = "NavBar_Screen";
            const string buttonDepressedName = "NavBar_Screen_Depressed";
            var button = ButtonFactory.Create(MediaSetGlobal, buttonNormalName, null, buttonDepressedName, NavBarBackground);
            button.Y = ButtonY;
            button.Pressed += OnScreenButtonOnPressed;
            _buttons.Add(NavBarButton.OnScreenLog, button);
        }

        private void CreateDebugStatusCustomButton()
        {
            const string buttonNormalName = "NavBar_TestFlight";
            const string buttonDepressedName = "NavBar_TestFlight_Depressed";
            var button = ButtonFactory.Create(MediaSetGlobal, buttonNormalName, null, buttonDepressedName, NavBarBackground);
            button.Y = ButtonY;
            // This button reuses the handler of the manager's DebugStatusToggled event, so the
            // button and that event flip the same window.
            button.Pressed += DebugStatusWindow_OnToggled;
            _buttons.Add(NavBarButton.DebugFlyout, button);
        }

        #endregion

        #region Additional Button Pressed Event Handlers

        /// <summary>
        /// Gives callers the same reload that a press on the play-again button triggers.
        /// </summary>
        public void ReplayActivity()
        {
            WarpAndPlayAgainButton_Pressed(this, new PressEventArgs());
        }

        private void WarpAndPlayAgainButton_Pressed(object sender, PressEventArgs e)
        {
            // Reloads from the NextActivity, DataSet and ActivitySpecific values held in
            // Persistent, the values UrlActivityLoader stores from a launch URL. The other
            // arguments are passed as the fixed values false, null and 0.
            _activityLoader.GetNextActivity(Persistent.NextActivity, Persistent.DataSet, false, Persistent.ActivitySpecific, null, 0);
        }

        private void WarpButton_Pressed(object sender, PressEventArgs e)
        {
            _popupWindowManager.ShowWarpDialog();
        }

        private void PreferencesButton_Pressed(object sender, PressEventArgs e)
        {
            _popupWindowManager.ShowPreferencesWindow();
        }

        private void OnScreenButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Inverts the stored value on each press, so true becomes false and false becomes
            // true.
            _preferences.SetBoolean("LogOnScreen", !_preferences.GetBoolean("LogOnScreen"));
        }

        /// <summary>
        /// The window is created on the first call, and each call then shows or hides it according
        /// to IsVisible. Persistent.DebugStatusWindowShowing is read in the constructor but is not
        /// updated here.
        /// </summary>
        private void ToggleDebugStatusWindow()
        {
            if (_debugStatusWindow == null)
            {
                _debugStatusWindow = new DebugStatusWindow(_stateManager, _rectangleFactory, _textFactory, _sequenceDataProvider);
            }

            if (_debugStatusWindow.IsVisible)
            {
                _debugStatusWindow.Hide();
            }
            else
            {
                _debugStatusWindow.Show();
            }
        }

        #endregion

        public override void Dispose()
        {
            // Unsubscribes from the manager so that its events no longer reach this disposed bar.
            _protectedKeysManager.Toggled -= ProtectedKeysManager_OnToggled;
            _protectedKeysManager.DebugStatusToggled -= DebugStatusWindow_OnToggled;

            if (_debugStatusWindow != null)
            {
                _debugStatusWindow.Dispose();
            }
            
            base.Dispose();
        }

        public override void Resize(double scaleFactor, bool resizeChildren = true)
        {
            base.Resize(scaleFactor, resizeChildren);
            // Stops any slide in progress so that it cannot carry the bar away from the position
            // set below.
            NavBarBackground.StopMovement();
            // The background snaps to the X that matches _showing: null gives NavbarHiddenX, false
            // gives NavbarMinimizedX, and true gives NavbarVisibleX. Y is always 0.
            if (_showing == null)
            {
                NavBarBackground.Location = new Point(NavbarHiddenX, 0);
            }
            else if (_showing == false)
            {
                NavBarBackground.Location = new Point(NavbarMinimizedX, 0);
            }
            else
            {
                NavBarBackground.Location = new Point(NavbarVisibleX, 0);
            }
        }
    }
}
