/*
 * Builds and runs an in-game pause overlay made of sprites, buttons and text, and reports user
 * choices to listeners through events. The constructor creates three root rectangles: the side
 * panel, a red outline frame used when the panel is collapsed, and a right-hand exit prompt. Every
 * other sprite is created with one of these roots as its parent, and all three roots start hidden.
 * Show, Hide and the private toggles switch between panel, collapsed frame and exit prompt, and
 * keep the Visible flag that IsIntersecting checks first. Button handlers raise the public events
 * with the press sound and current mode, and Dispose detaches handlers and releases every sprite
 * it holds.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// Side panel with continue, retry, exit and troubleshoot buttons, a collapse/expand pair and
    /// an exit confirmation. Callers pick a layout with Show(PauseScreenMode) and listen to the
    /// PressBegan/Pressed event pairs. Coordinates are in an 800 by 600 space, based on the frame
    /// sizes set in the constructor.
    /// </summary>
    public class PauseScreen : IPauseScreen, ISpritesUsed
    {
        /// <summary>
        /// Only ContinueButtonOnPressed uses this, calling Resume before it raises ContinuePressed.
        /// </summary>
        private readonly PauseManager _pauseManager;
        /// <summary>
        /// Supplies the asset names for every graphic and button, and the translated strings, so it
        /// must be assigned before any Create* helper runs.
        /// </summary>
        private readonly ProductConfigurator _configurator;
        private readonly ISessionData _sessionData;
        private readonly IAuthenticationInfo _authenticationInfo;
        /// <summary>
        /// Left panel, 394 wide and 600 tall, at the origin. Parent of the main buttons, version
        /// text, student name and privacy link.
        /// </summary>
        private IRectangleSprite _background;
        /// <summary>
        /// Strip 6 wide at x = 394 next to the panel, so panel plus border span x 0 to 400.
        /// </summary>
        private IRectangleSprite _darkBorder;
        /// <summary>
        /// Top strip of the collapsed-state frame, 800 by 4 at the origin, and parent of the other
        /// three edges and the expand button.
        /// </summary>
        private IRectangleSprite _activityPausedBackground;
        private IRectangleSprite _activityPausedBackgroundBorderBottom;
        private IRectangleSprite _activityPausedBackgroundBorderLeft;
        private IRectangleSprite _activityPausedBackgroundBorderRight;
        /// <summary>
        /// Exit confirmation pane at x = 400, 400 wide, so it fills the half of the 800-wide area
        /// that the panel and border leave free. It is parent of the exit text, are-you-sure text
        /// and the yes/no buttons.
        /// </summary>
        private IRectangleSprite _exitBackground;
        private IGraphic _expandPauseScreenButton;
        private IGraphic _hidePauseScreenButton;
        private IGraphic _exitTextGraphic;
        private IGraphic _areYouSureGraphic;
        private IButtonSprite _continueButton;
        private IButtonSprite _exitButton;
        private IButtonSprite _troubleShootButton;
        private IButtonSprite _yesButton;
        private IButtonSprite _noButton;
        /// <summary>
        /// Passed in every PauseScreenClickedEventArgs, so handlers receive this sound along with
        /// each press.
        /// </summary>
        private IAudio _pressAudio;
        private IText _privacyText;        
        /// <summary>
        /// Opened by the privacy text link. IsIntersecting and Dispose reach into its buttons and
        /// lifetime.
        /// </summary>
        private readonly PrivacyScreen _privacyWindow;
        private readonly ILogger _logger;
        private IText _version;
        private IText _studentName;
        /// <summary>
        /// Troubleshooting window opened by the troubleshoot button. IsIntersecting checks its
        /// buttons and those of its latency monitor screen.
        /// </summary>
        private readonly TroubleshootingScreen _window;
        private IButtonSprite _retryButton;


        /// <summary>
        /// Each PressBegan event fires when a press starts, and the matching Pressed event fires
        /// when the press completes. The exit button and the yes button both raise ExitPressBegan.
        /// </summary>
        public event EventHandler<PauseScreenClickedEventArgs> NoPressBegan;
        public event EventHandler<PauseScreenClickedEventArgs> NoPressed;
        public event EventHandler<PauseScreenClickedEventArgs> RetryPressBegan;
        public event EventHandler<PauseScreenClickedEventArgs> RetryPressed;
        public event EventHandler<PauseScreenClickedEventArgs> ContinuePressBegan;
        public event EventHandler<PauseScreenClickedEventArgs> ContinuePressed;
        public event EventHandler<PauseScreenClickedEventArgs> ExitPressBegan;
        public event EventHandler<PauseScreenClickedEventArgs> ExitPressed;

        /// <summary>
        /// Arguments are passed on to the two child windows as well as used here. preferences
        /// supplies the version string, and prefs goes only to the troubleshooting window.
        /// </summary>
        public PauseScreen(IFactory factory, PauseManager pauseManager, GlobalMediaContainer globalMediaContainer,
            IPreferences preferences, StateManager stateManager, ILogger logger, ProductConfigurator configurator,
            ISessionData sessionData, IAuthenticationInfo authenticationInfo, ITroubleshootingInfo troubleshootingInfo,
            IRestClientFactory restClientFactory, IVerticalScrollPaneFactory verticalScrollPaneFactory, IApplication application,
            ILatencyMonitor latencyMonitor, IPreferences prefs, ICloudUrlProvider cloud)
        {
            // Fields read by the Create* helpers (configurator, session data, authentication info)
            // are stored first because those helpers run later in this constructor.
            _pauseManager = pauseManager;
            _configurator = configurator;
            _sessionData = sessionData;
            _authenticationInfo = authenticationInfo;

            // Loaded as essential effect sound, and also listed by GetSpritesUsed so it can be
            // downloaded with the graphics.
            _pressAudio = factory.AudioFactory.Create(globalMediaContainer.MediaSet, "PauseScreen_sfx",
                AudioType.EffectSound, AudioRequirement.Essential);

            _logger = logger;
            // A null parent makes this a root sprite. It is enabled here but hidden at the end of
            // the constructor.
            _background = factory.RectangleFactory.Create(null);
            _background.Width = 394;
            _background.Height = 600;
            _background.SetColor(new Color(0, 57, 82, 229));
            _background.ZIndex = 1900;
            _background.Enable();
            _darkBorder = factory.RectangleFactory.Create(_background);
            _darkBorder.Width = 6;
            _darkBorder.Height = 600;
            _darkBorder.SetColor(new Color(12, 46, 63));
            _darkBorder.ZIndex = 1901;
            _darkBorder.Location = new Point(394, 0);
            _darkBorder.Enable();

            // The collapsed-state frame is a 4-pixel outline of the 800 by 600 area. Top strip y 0
            // to 4, bottom strip y 596 to 600, left and right strips 592 tall from y 4 to 596, the
            // right one at x 796 so it ends at 800.
            _activityPausedBackground = factory.RectangleFactory.Create(null);
            _activityPausedBackground.Width = 800;
            _activityPausedBackground.Height = 4;
            _activityPausedBackground.SetColor(new Color(202, 32, 37));
            _activityPausedBackground.ZIndex = 1900;
            _activityPausedBackground.Location = Point.Origin;
            _activityPausedBackground.Disable();
            _activityPausedBackgroundBorderBottom = factory.RectangleFactory.Create(_activityPausedBackground);
            _activityPausedBackgroundBorderBottom.Width = 800;
            _activityPausedBackgroundBorderBottom.Height = 4;
            _activityPausedBackgroundBorderBottom.SetColor(new Color(202, 32, 37));
            _activityPausedBackgroundBorderBottom.ZIndex = 1900;
            _activityPausedBackgroundBorderBottom.Location = new Point(0, 596);
            _activityPausedBackgroundBorderBottom.Disable();        
            _activityPausedBackgroundBorderLeft = factory.RectangleFactory.Create(_activityPausedBackground);
            _activityPausedBackgroundBorderLeft.Width = 4;
            _activityPausedBackgroundBorderLeft.Height = 592;
            _activityPausedBackgroundBorderLeft.SetColor(new Color(202, 32, 37));
            _activityPausedBackgroundBorderLeft.ZIndex = 1900;
            _activityPausedBackgroundBorderLeft.Location = new Point(0, 4);
            _activityPausedBackgroundBorderLeft.Disable(); 
            _activityPausedBackgroundBorderRight = factory.RectangleFactory.Create(_activityPausedBackground);
            _activityPausedBackgroundBorderRight.Width = 4;
            _activityPausedBackgroundBorderRight.Height = 592;
            _activityPausedBackgroundBorderRight.SetColor(new Color(202, 32, 37));
            _activityPausedBackgroundBorderRight.ZIndex = 1900;
            _activityPausedBackgroundBorderRight.Location = new Point(796, 4);
            _activityPausedBackgroundBorderRight.Disable();
            _exitBackground = factory.RectangleFactory.Create(null);
            _exitBackground.Width = 400;
            _exitBackground.Height = 600;
            _exitBackground.SetColor(new Color(255, 255, 255, 229));
            _exitBackground.ZIndex = 1900;
            _exitBackground.Location = new Point(400, 0);
            _exitBackground.Enable();
            // Both child windows are built before the Create* calls. The configurator-driven
            // graphics below only need the backgrounds that already exist.
            _window = new TroubleshootingScreen(factory, globalMediaContainer, stateManager, logger, configurator,
                troubleshootingInfo, latencyMonitor, verticalScrollPaneFactory, sessionData, prefs, cloud);
            _privacyWindow = new PrivacyScreen(factory, globalMediaContainer, restClientFactory, verticalScrollPaneFactory, application);
            // The parent rectangles above must exist before these calls, since each helper
            // attaches its sprite to one of them.
            CreateExitText(factory.GraphicFactory, globalMediaContainer);
            CreateAreYouSureText(factory.GraphicFactory, globalMediaContainer);
            CreateYesButton(factory.ButtonFactory, factory.GraphicFactory, globalMediaContainer);
            CreateNoButton(factory.ButtonFactory, factory.GraphicFactory, globalMediaContainer);
            CreateExpandPauseScreenButton(factory.GraphicFactory, globalMediaContainer);
            CreateHidePauseScreenButton(factory.GraphicFactory, globalMediaContainer);
            CreateContinueButton(factory.ButtonFactory, factory.GraphicFactory, globalMediaContainer);
            CreateRetryButton(factory.ButtonFactory, factory.GraphicFactory,globalMediaContainer);
            CreateExitButton(factory.ButtonFactory, factory.GraphicFactory, globalMediaContainer);
            CreateTroubleshootButton(factory.ButtonFactory, factory.GraphicFactory, globalMediaContainer);
            CreateVersionText(factory.TextFactory,preferences);
            CreateStudentText(factory.TextFactory);
            CreatePrivacyButton(factory.TextFactory);
            // The roots start hidden, so nothing shows until Show is called. Visible also stays
            // false, so IsIntersecting rejects all points until then.
            this._background.Visible = false;
            this._background.Location = new Point(0, 0);
            this._activityPausedBackground.Visible = false;
            this._exitBackground.Visible = false;
            this._background.SetLayer(SpriteConstants.UILayer);
            this._activityPausedBackground.SetLayer(SpriteConstants.UILayer);
            this._exitBackground.SetLayer(SpriteConstants.UILayer);
        }

        /// <summary>
        /// Settable slot for caller data. Nothing in this class reads it.
        /// </summary>
        public object CallbackData { get; set; }
        /// <summary>
        /// Set true by Show and by the private toggles, and false only by Hide. IsIntersecting
        /// checks it before any hit test.
        /// </summary>
        public bool Visible { get; private set; }

        /// <summary>
        /// Shows the panel and enables one of two button sets. Activity mode offers collapse,
        /// continue, troubleshoot and privacy. Error mode hides those and offers only retry, which
        /// sits at the same (52, 199) spot as continue. The exit button is left as it is in both
        /// modes. The frame and exit prompt are not touched here. Any other mode value only shows
        /// the panel and records the mode.
        /// </summary>
        public void Show(PauseScreenMode mode)
        {
            _background.Visible = true;
            // Stored before the switch so every later event reports the mode this call selected.
            _mode = mode;
            switch (mode)
            {
                case PauseScreenMode.Activity:
                    _hidePauseScreenButton.Visible = true;
                    _hidePauseScreenButton.Enable();
                    _continueButton.Visible = true;
                    _continueButton.Enable();
                    _troubleShootButton.Visible = true;
                    _troubleShootButton.Enable();
                    _retryButton.Visible = false;
                    _retryButton.Disable();
                    _privacyText.Enable();
                    _privacyText.Visible = true;
                    break;
                case PauseScreenMode.Error:
                    _hidePauseScreenButton.Visible = false;
                    _hidePauseScreenButton.Disable();
                    _continueButton.Visible = false;
                    _continueButton.Disable();
                    _troubleShootButton.Visible = false;
                    _troubleShootButton.Disable();
                    _retryButton.Visible = true;
                    _retryButton.Enable();
                    _privacyText.Visible = false;
                    _privacyText.Disable();
                    break;
            }
            Visible = true;
        }

        /// <summary>
        /// Hides all three roots and clears Visible, so IsIntersecting then returns false. Button
        /// enabled states are left as they are.
        /// </summary>
        public void Hide()
        {
            _background.Visible = false;
            _activityPausedBackground.Visible = false;
            _exitBackground.Visible = false;
            Visible = false;
        }

        /// <summary>
        /// Used after expanding. Visible stays true because the panel is shown again by Show.
        /// </summary>
        private void HideActivityPaused()
        {
            _activityPausedBackground.Visible = false;
            Visible = true;
        }

        /// <summary>
        /// Called right after Hide when collapsing. It sets Visible back to true so the expand
        /// button on the frame still passes the IsIntersecting check.
        /// </summary>
        private void ShowActivityPaused()
        {
            _activityPausedBackground.Visible = true;
            Visible = true;
        }

        /// <summary>
        /// Undoes ShowExitPrompt: the prompt hides and troubleshoot and collapse become visible
        /// again. Only visibility changes, as in ShowExitPrompt.
        /// </summary>
        private void HideExitPrompt()
        {
            _troubleShootButton.Visible = true;
            _hidePauseScreenButton.Visible = true;
            _exitBackground.Visible = false;
            Visible = true;
        }

        /// <summary>
        /// Opens the exit confirmation and hides troubleshoot and collapse. It does not disable
        /// them or raise any event. Listeners only hear the outcome through the yes or no handlers.
        /// </summary>
        private void ShowExitPrompt()
        {
            _troubleShootButton.Visible = false;
            _hidePauseScreenButton.Visible = false;
            _exitBackground.Visible = true;
            Visible = true;
        }

        /// <summary>
        /// Text graphic inside the exit pane. The final false argument is passed the same way for
        /// every graphic created in this class.
        /// </summary>
        private void CreateExitText(IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _exitTextGraphic = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenExitTextName,
                _exitBackground, false);
            _exitTextGraphic.ZIndex = 1901;
            _exitTextGraphic.Location = new Point(130, 207);
        }

        private void CreateAreYouSureText(IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _areYouSureGraphic = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenAreYouSureTextName,
                _exitBackground, false);
            _areYouSureGraphic.ZIndex = 1901;
            _areYouSureGraphic.Location = new Point(80, 291);
        }

        /// <summary>
        /// Yes button of the exit prompt. ButtonDepressed is a second copy of the same asset,
        /// scaled to 0.9, hidden, and offset (14, 2) inside the button. The continue, retry, exit
        /// and no buttons use the same pattern, and troubleshoot uses a (11, 1.5) offset.
        /// </summary>
        private void CreateYesButton(IButtonFactory buttonFactory, IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _yesButton = buttonFactory.Create(globalMediaContainer.MediaSet, _configurator.PauseScreenYesButtonName, null,
                null, _exitBackground);
            _yesButton.ButtonDepressed = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenYesButtonName, _yesButton, false);
            _yesButton.ButtonDepressed.Resize(0.9);
            _yesButton.ButtonDepressed.Visible = false;
            _yesButton.ButtonDepressed.Location = new Point(14, 2);
            _yesButton.Location = new Point(45, 343);   
            _yesButton.ZIndex = 1901;
            _yesButton.PressBegan += YesButtonOnPressBegan;
            _yesButton.Pressed += YesButtonOnPressed;
            _yesButton.Enable();
        }

        /// <summary>
        /// Confirming exit hides the whole overlay first and then raises ExitPressed. It does not
        /// call the pause manager, so resuming or leaving is up to the listener.
        /// </summary>
        private void YesButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            Hide();
            ExitPressed.RaiseEvent(this, new PauseScreenClickedEventArgs { PressAudio = _pressAudio, Mode = _mode });
        }

        private void YesButtonOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            ExitPressBegan.RaiseEvent(this, new PauseScreenClickedEventArgs { PressAudio = _pressAudio, Mode = _mode });
        }

        private void CreateNoButton(IButtonFactory buttonFactory, IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _noButton = buttonFactory.Create(globalMediaContainer.MediaSet, _configurator.PauseScreenNoButtonName, null,
                null, _exitBackground);
            _noButton.ButtonDepressed = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenNoButtonName, _noButton, false);
            _noButton.ButtonDepressed.Resize(0.9);
            _noButton.ButtonDepressed.Visible = false;
            _noButton.ButtonDepressed.Location = new Point(14, 2);
            _noButton.Location = new Point(204, 343);
            _noButton.ZIndex = 1901;
            _noButton.PressBegan += NoButtonOnPressBegan;
            _noButton.Pressed += NoButtonOnPressed;
            _noButton.Enable();
        }

        /// <summary>
        /// Declining closes only the prompt. The panel stays up, and the NoPressed listeners are
        /// told.
        /// </summary>
        private void NoButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            HideExitPrompt();
            NoPressed.RaiseEvent(this, new PauseScreenClickedEventArgs { PressAudio = _pressAudio, Mode = _mode });
        }

        private void NoButtonOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            NoPressBegan.RaiseEvent(this, new PauseScreenClickedEventArgs { PressAudio = _pressAudio, Mode = _mode });
        }

        /// <summary>
        /// Opens the privacy window and logs the press. No event is raised for this press.
        /// </summary>
        private void PrivacyButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _privacyWindow.ShowWindow();
            _logger.Debug("Privacy Button Pressed");
        }

        /// <summary>
        /// Expand control is a child of the collapsed frame, placed at (0, 566) near its lower-left
        /// corner and tinted with the given color.
        /// </summary>
        private void CreateExpandPauseScreenButton(IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _expandPauseScreenButton = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenExpandButtonName, _activityPausedBackground, false);
            _expandPauseScreenButton.SetColor(new Color(127, 127, 127));
            _expandPauseScreenButton.Location = new Point(0, 566);
            _expandPauseScreenButton.ZIndex = 1901;
            _expandPauseScreenButton.Pressed += ExpandPauseScreenButtonOnPressed;
            _expandPauseScreenButton.Enable();
        }

        /// <summary>
        /// Order matters. Show rebuilds the panel in Activity mode, then the frame is hidden.
        /// Expanding always gives Activity mode, even if the screen was last shown in Error mode.
        /// </summary>
        private void ExpandPauseScreenButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            Show(PauseScreenMode.Activity);
            HideActivityPaused();
        }

        /// <summary>
        /// Collapse control at (364, 565), near the lower-right of the 394-wide panel. Show hides
        /// and disables it in Error mode.
        /// </summary>
        private void CreateHidePauseScreenButton(IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _hidePauseScreenButton = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenHideButtonName, _background, false);
            _hidePauseScreenButton.SetColor(new Color(127, 127, 127));
            _hidePauseScreenButton.Location = new Point(364, 565);
            _hidePauseScreenButton.ZIndex = 1901;
            _hidePauseScreenButton.Pressed += HidePauseScreenButtonOnPressed;
            _hidePauseScreenButton.Enable();
        }

        /// <summary>
        /// Hide clears Visible and every root, then ShowActivityPaused shows only the frame and
        /// sets Visible true again, so the expand button stays hittable.
        /// </summary>
        private void HidePauseScreenButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            Hide();
            ShowActivityPaused();
        }

        /// <summary>
        /// The privacy link is a text sprite with its own Pressed handler, not a button, and has
        /// the highest ZIndex (1905). Show toggles it with the Activity/Error layout.
        /// </summary>
        private void CreatePrivacyButton(ITextFactory textFactory)
        {
            _privacyText = textFactory.Create(_configurator.Translate(LanguageString.Encrypted, "Privacy Policy"), _background);
            _privacyText.Location = new Point(5, 580);
            _privacyText.Width = 81;
            _privacyText.Height = 15;
            _privacyText.SetColor(Colors.White);
            _privacyText.FontSize =12;
            _privacyText.TextAlignment = TextAlignment.Middle;
            _privacyText.VerticalContentAlignment = VerticalContentAlignment.Middle;
            _privacyText.Visible = true;
            _privacyText.ZIndex = 1905;
            _privacyText.Pressed += PrivacyButtonOnPressed;
            _privacyText.Enable();
        }

        /// <summary>
        /// Continue and retry share the same location, and Show enables only one of them at a time.
        /// </summary>
        private void CreateContinueButton(IButtonFactory buttonFactory, IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _continueButton = buttonFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenContinueButtonName, null,
                null, _background);
            _continueButton.ButtonDepressed = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenContinueButtonName, _continueButton, false);
            _continueButton.ButtonDepressed.Resize(0.9);
            _continueButton.ButtonDepressed.Visible = false;
            _continueButton.ButtonDepressed.Location = new Point(14, 2);
            _continueButton.Location = new Point(52,199); 
            _continueButton.ZIndex = 1901;
            _continueButton.PressBegan += ContinueButtonOnPressBegan;
            _continueButton.Pressed += ContinueButtonOnPressed;
            _continueButton.Enable();
        }

        /// <summary>
        /// Hides the overlay, resumes through the pause manager, then raises ContinuePressed.
        /// Listeners therefore see the game already resumed.
        /// </summary>
        private void ContinueButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            Hide();
            _pauseManager.Resume();
            ContinuePressed.RaiseEvent(this, new PauseScreenClickedEventArgs { PressAudio = _pressAudio, Mode = _mode });
        }

        private void ContinueButtonOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            ContinuePressBegan.RaiseEvent(this, new PauseScreenClickedEventArgs { PressAudio = _pressAudio, Mode = _mode });
        }

        /// <summary>
        /// Created hidden and disabled, so it only appears after Show(PauseScreenMode.Error).
        /// </summary>
        private void CreateRetryButton(IButtonFactory buttonFactory, IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _retryButton = buttonFactory.Create(globalMediaContainer.MediaSet,
                                            _configurator.PauseScreenRetryButtonName, null,
                                            null, _background);
            _retryButton.ButtonDepressed = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenRetryButtonName, _retryButton, false);
            _retryButton.ButtonDepressed.Resize(0.9);
            _retryButton.ButtonDepressed.Visible = false;
            _retryButton.ButtonDepressed.Location = new Point(14, 2);
            _retryButton.Location = new Point(52,199);
            _retryButton.ZIndex = 1901;
            _retryButton.PressBegan += RetryButtonOnPressBegan;
            _retryButton.Pressed += RetryButtonOnPressed;
            _retryButton.Visible = false;
            _retryButton.Disable();
        }

        /// <summary>
        /// Unlike continue, this handler hides the overlay without resuming. What happens next is
        /// left to the RetryPressed listeners.
        /// </summary>
        private void RetryButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            Hide();
            RetryPressed.RaiseEvent(this, new PauseScreenClickedEventArgs { PressAudio = _pressAudio, Mode = _mode });
        }

        private void RetryButtonOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            RetryPressBegan.RaiseEvent(this, new PauseScreenClickedEventArgs { PressAudio = _pressAudio, Mode = _mode });
        }

        /// <summary>
        /// ZIndex 1902 puts this above the 1901 buttons. It is enabled here, and Show never
        /// disables it.
        /// </summary>
        private void CreateExitButton(IButtonFactory buttonFactory, IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _exitButton = buttonFactory.Create(globalMediaContainer.MediaSet, _configurator.PauseScreenExitButtonName, null,
                null, _background);
            _exitButton.ButtonDepressed = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenExitButtonName, _exitButton, false);
            _exitButton.ButtonDepressed.Resize(0.9);
            _exitButton.ButtonDepressed.Visible = false;
            _exitButton.ButtonDepressed.Location = new Point(14, 2);
            _exitButton.Location = new Point(52, 309);
            _exitButton.ZIndex = 1902;
            _exitButton.PressBegan += ExitButtonOnPressBegan;
            _exitButton.Pressed += ExitButtonOnPressed;
            _exitButton.Enable();
        }

        /// <summary>
        /// Pressing exit only opens the confirmation. ExitPressed is raised later, only by the yes
        /// button.
        /// </summary>
        private void ExitButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            ShowExitPrompt();
        }

        /// <summary>
        /// Raises the same ExitPressBegan event as the yes button, so listeners get it both when
        /// the exit button is touched and when exit is confirmed.
        /// </summary>
        private void ExitButtonOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            ExitPressBegan.RaiseEvent(this, new PauseScreenClickedEventArgs { PressAudio = _pressAudio, Mode = _mode });
        }

        private void CreateTroubleshootButton(IButtonFactory buttonFactory, IGraphicFactory graphicFactory, GlobalMediaContainer globalMediaContainer)
        {
            _troubleShootButton = buttonFactory.Create(globalMediaContainer.MediaSet,_configurator.PauseScreenTroubleshootName, null,
                null, _background);
            _troubleShootButton.ButtonDepressed = graphicFactory.Create(globalMediaContainer.MediaSet,
                _configurator.PauseScreenTroubleshootName, _troubleShootButton, false);
            _troubleShootButton.ButtonDepressed.Resize(0.9);
            _troubleShootButton.ButtonDepressed.Visible = false;
            _troubleShootButton.ButtonDepressed.Location = new Point(11, 1.5);
            _troubleShootButton.Location = new Point(65, 530);
            _troubleShootButton.ZIndex = 1903;
            _troubleShootButton.Pressed += TroubleShootButtonOnPressed;
            _troubleShootButton.Enable();
        }

        /// <summary>
        /// Opens the troubleshooting window. No event is raised.
        /// </summary>
        private void TroubleShootButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _window.ShowWindow();
        }

        /// <summary>
        /// The version string is read once, from the "AppVersion" preference, and inserted through
        /// the Pause_Version translation. It is not refreshed later.
        /// </summary>
        private void CreateVersionText(ITextFactory textFactory, IPreferences preferences)
        {
            _version = textFactory.Create(_configurator.Translate(LanguageString.Pause_Version,
            preferences.GetString("AppVersion")), _background);
            _version.Location = new Point(0, 570);
            _version.Width = 394;
            _version.SetColor(Colors.White);
            _version.FontSize = 17;
            _version.TextAlignment = TextAlignment.Middle;
            _version.Visible = true;
            _version.ZIndex = 1904;
        }

        /// <summary>
        /// The name text is created only when a student is logged in and the session has a
        /// non-empty name. Otherwise _studentName stays null. It is read once, here in the
        /// constructor.
        /// </summary>
        private void CreateStudentText(ITextFactory textFactory)
        {
            if (_authenticationInfo.IsStudentLoggedIn &&
                !string.IsNullOrEmpty(_sessionData.StudentName))
            {
                _studentName = textFactory.Create(_sessionData.StudentName, _background);
                _studentName.Location = new Point(0, 10);
                _studentName.Width = 394;
                _studentName.SetColor(Colors.White);
                _studentName.FontSize = 23;
                _studentName.TextAlignment = TextAlignment.Middle;
                _studentName.Visible = true;
                _studentName.ZIndex = 1904;
            }
        }
		
        /// <summary>
        /// Tells input handling whether a point lands on a clickable control of this overlay or its
        /// two child windows. It returns false whenever Visible is false. A control counts only if
        /// it passes both HitTest and IsClickable. The || chain stops at the first match, so the
        /// order only affects how many checks run.
        /// </summary>
        public bool IsIntersecting(Point point)
        {
            if(!Visible)
            {
                return false;
            }
            return (_yesButton.HitTest(point) && _yesButton.IsClickable) ||
                   (_noButton.HitTest(point) && _noButton.IsClickable) ||
                   (_expandPauseScreenButton.HitTest(point) && _expandPauseScreenButton.IsClickable) ||
                   (_hidePauseScreenButton.HitTest(point) && _hidePauseScreenButton.IsClickable) ||
                   (_continueButton.HitTest(point) && _continueButton.IsClickable) ||
                   (_exitButton.HitTest(point) && _exitButton.IsClickable) ||
                   (_retryButton.HitTest(point) && _retryButton.IsClickable) ||
                   (_troubleShootButton.HitTest(point) && _troubleShootButton.IsClickable) ||
                   (_window.ExitButton.HitTest(point) && _window.ExitButton.IsClickable) ||
                   (_window.SendButton.HitTest(point) && _window.SendButton.IsClickable) ||
                   (_window.LatencyMonitorButton.HitTest(point) && _window.LatencyMonitorButton.IsClickable) ||
                   (_window.LatencyMonitorScreen.ExitButton.HitTest(point) && _window.LatencyMonitorScreen.ExitButton.IsClickable) ||
                   (_window.LatencyMonitorScreen.ScrollUpButton.HitTest(point) && _window.LatencyMonitorScreen.ScrollUpButton.IsClickable) ||
                   (_window.LatencyMonitorScreen.ScrollDownButton.HitTest(point) && _window.LatencyMonitorScreen.ScrollDownButton.IsClickable) ||
                   (_window.LatencyMonitorScreen.ScrollSliderBar.HitTest(point) && _window.LatencyMonitorScreen.ScrollSliderBar.IsClickable) ||
                   (_window.LatencyMonitorScreen.SendButton.HitTest(point) && _window.LatencyMonitorScreen.SendButton.IsClickable) ||
                   (_window.LatencyMonitorScreen.Disabled.HitTest(point) && _window.LatencyMonitorScreen.Disabled.IsClickable) ||
                   (_privacyText.HitTest(point) && _privacyText.IsClickable) ||
                   (_privacyWindow.ExitButton.HitTest(point) && _privacyWindow.ExitButton.IsClickable) ||
                   (_privacyWindow.ScrollUpButton.HitTest(point) && _privacyWindow.ScrollUpButton.IsClickable) ||
                   (_privacyWindow.ScrollDownButton.HitTest(point) && _privacyWindow.ScrollDownButton.IsClickable) ||
                   (_privacyWindow.ScrollSliderBar.HitTest(point) && _privacyWindow.ScrollSliderBar.IsClickable);
        }

        /// <summary>
        /// Lists the assets that must be available for download: the configured graphics, buttons,
        /// press sound and two troubleshooting-window buttons. Plain rectangles and text sprites
        /// are not included.
        /// </summary>
        public List<IDownloadable> GetSpritesUsed()
        {
            return new List<IDownloadable>
            {
                _yesButton,
                _noButton,
                _exitTextGraphic,
                _areYouSureGraphic,
                _expandPauseScreenButton,
                _hidePauseScreenButton,
                _continueButton,
                _exitButton,
                _pressAudio,
                _troubleShootButton,
                _retryButton,
                _window.LatencyMonitorButton,
                _window.SendButton
            };
        }

        /// <summary>
        /// Written only by Show. Until the first Show call it holds the enum's default value, and
        /// that value is what events raised before then would report.
        /// </summary>
        private PauseScreenMode _mode;

        public PauseScreenMode Mode
        {
            get { return _mode; }
        }

        /// <summary>
        /// Clears event subscribers, disposes both child windows, then each sprite. Each button has
        /// its handlers removed before it is disposed. Fields are set to null after disposal, so a
        /// second call skips those already released.
        /// </summary>
        public void Dispose()
        {
            ExitPressed = NoPressed = NoPressBegan = ContinuePressBegan = RetryPressBegan = RetryPressed = ExitPressBegan = null;
            if (_window != null)
            {
                _window.Dispose();
            }
            if (_privacyWindow != null)
            {
                _privacyWindow.Dispose();
            }
            if (_background != null)
            {
                _background.Dispose();
                _background = null;
            }
            if (_darkBorder != null)
            {
                _darkBorder.Dispose();
                _darkBorder = null;
            }
            if (_activityPausedBackground != null)
            {
                _activityPausedBackground.Dispose();
                _activityPausedBackground = null;
            }
            if (_activityPausedBackgroundBorderBottom != null)
            {
                _activityPausedBackgroundBorderBottom.Dispose();
                _activityPausedBackgroundBorderBottom = null;
            }
            if (_activityPausedBackgroundBorderLeft!= null)
            {
                _activityPausedBackgroundBorderLeft.Dispose();
                _activityPausedBackgroundBorderLeft = null;
            }
            if (_activityPausedBackgroundBorderRight != null)
            {
                _activityPausedBackgroundBorderRight.Dispose();
                _activityPausedBackgroundBorderRight = null;
            }
            if (_exitBackground != null)
            {
                _exitBackground.Dispose();
                _exitBackground = null;
            }
            if (_exitTextGraphic != null)
            {
                _exitTextGraphic.Dispose();
                _exitTextGraphic = null;
            }
            if (_areYouSureGraphic != null)
            {
                _areYouSureGraphic.Dispose();
                _areYouSureGraphic = null;
            }
            if (_yesButton != null)
            {
                _yesButton.PressBegan -= YesButtonOnPressBegan;
                _yesButton.Pressed -= YesButtonOnPressed;
                _yesButton.Dispose();
                _yesButton = null;
            }
            if (_noButton != null)
            {
                _noButton.PressBegan -= NoButtonOnPressBegan;
                _noButton.Pressed -= NoButtonOnPressed;
                _noButton.Dispose();
                _noButton = null;
            }
            if (_expandPauseScreenButton != null)
            {
                _expandPauseScreenButton.Pressed -= ExpandPauseScreenButtonOnPressed;
                _expandPauseScreenButton.Dispose();
                _expandPauseScreenButton = null;
            }
            if (_hidePauseScreenButton != null)
            {
                _hidePauseScreenButton.Pressed -= HidePauseScreenButtonOnPressed;
                _hidePauseScreenButton.Dispose();
                _hidePauseScreenButton = null;
            }
            if (_continueButton != null)
            {
                _continueButton.PressBegan -= ContinueButtonOnPressBegan;
                _continueButton.Pressed -= ContinueButtonOnPressed;
                _continueButton.Dispose();
                _continueButton = null;
            }
            if (_retryButton != null)
            {
                _retryButton.PressBegan -= RetryButtonOnPressBegan;
                _retryButton.Pressed -= RetryButtonOnPressed;
                _retryButton.Dispose();
                _retryButton = null;
            }
            if (_troubleShootButton != null)
            {
                _troubleShootButton.Pressed -= TroubleShootButtonOnPressed;
                _troubleShootButton.Dispose();
                _troubleShootButton = null;
            }
            if (_exitButton != null)
            {
                _exitButton.PressBegan -= ExitButtonOnPressBegan;
                _exitButton.Pressed -= ExitButtonOnPressed;
                _exitButton.Dispose();
                _exitButton = null;
            }
            if (_pressAudio != null)
            {
                _pressAudio.Dispose();
                _pressAudio = null;
            }
        }
    }
}
