/*
 * Shows a hidden troubleshooting panel with the text from ITroubleshootingInfo and lets the user
 * send that text to the engine log. The constructor builds the window, exit, send and
 * latency-monitor buttons, a text sprite and a LatencyMonitorScreen. It also subscribes to the
 * state manager's ExceptionCaught event, so every caught exception sends the current information
 * without any user action. ShowWindow refreshes the text, shrinks its font until it clears the
 * buttons, and shows and enables the controls; HideWindow reverses that and restores the font
 * size. Both send paths strip bold tags before the text reaches ForceLogToEngine.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.Web.Util;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Primitives;

namespace SelvoVel
{
    public class TroubleshootingScreen : IDisposable
    {
        private readonly StateManager _stateManager;
        private readonly ITroubleshootingInfo _troubleshootingInfo;
        private readonly ILogger _logger;
        private readonly ProductConfigurator _configurator;

        private readonly IRectangleSprite _window;
        public readonly LatencyMonitorScreen LatencyMonitorScreen;
        public IButtonSprite ExitButton;
        public IButtonSprite SendButton;
        public IButtonSprite LatencyMonitorButton;
        private readonly IText _troubleshootingText;


        public TroubleshootingScreen(IFactory factory, GlobalMediaContainer globalMediaContainer, StateManager stateManager, ILogger logger, ProductConfigurator configurator,
            ITroubleshootingInfo troubleshootingInfo, ILatencyMonitor latencyMonitor, IVerticalScrollPaneFactory verticalScrollPaneFactory, ISessionData sessionData, IPreferences prefs, ICloudUrlProvider cloud)
        {
            _stateManager = stateManager;
            _logger = logger;
            _configurator = configurator; 
            _troubleshootingInfo = troubleshootingInfo;

            // The window spans x 105 to 685 and y 75 to 545. Its ZIndex of 1906 is one above the
            // privacy mask's 1905.
            _window = factory.RectangleFactory.Create(new Rect(105, 75, 580, 470));
            _window.SetColor(Colors.White);
            _window.ZIndex = 1906;
            _window.Visible = false;

            // This subscription stays active until Dispose and fires whether or not the window is
            // visible.
            _stateManager.ExceptionCaught += OnStateManagerCaughtException;

            ExitButton = factory.ButtonFactory.Create(globalMediaContainer.MediaSet, "PauseScreen_exit_icon", null, null, _window);
            ExitButton.ButtonDepressed = factory.GraphicFactory.Create(globalMediaContainer.MediaSet, "PauseScreen_exit_icon", ExitButton, false);
            ExitButton.ButtonDepressed.Resize(.9, true);
            ExitButton.ButtonDepressed.Visible = false;
            ExitButton.ButtonDepressed.Location = new Point(1.8, 1.8);
            ExitButton.Location = new Point(540, 0);
            ExitButton.Pressed += HideWindow;
            ExitButton.Visible = false;

            // The text is a child of the window and starts at 16 pt; ShowWindow may shrink it and
            // HideWindow resets it.
            _troubleshootingText = factory.TextFactory.Create(_window);
            _troubleshootingText.SetColor(new Color(34, 71, 87));
            _troubleshootingText.Location = new Point(50, 25);
            _troubleshootingText.FontSize = 16;
            _troubleshootingText.FontFamily = FontFamily.Verdana;

            SendButton = factory.ButtonFactory.Create(globalMediaContainer.MediaSet, _configurator.PauseScreenSendButtonName, null, null, _window);
            SendButton.ButtonDepressed = factory.GraphicFactory.Create(globalMediaContainer.MediaSet, _configurator.PauseScreenSendButtonName, SendButton, false);
            SendButton.ButtonDepressed.Resize(.9, true);
            SendButton.ButtonDepressed.Visible = false;
            SendButton.ButtonDepressed.Location = new Point(11, 1.5);
            // Puts the right edge of Send 10 left of the window's middle. With a 580-wide window
            // the middle is 290, so x is 280 minus the button width, and y puts its bottom 8 above
            // the window's bottom.
            SendButton.Location = new Point(((_window.Width / 2) - SendButton.Width) - 10, (_window.Height - SendButton.Height) - 8);
            SendButton.Pressed += SendButtonPressed;
            SendButton.Visible = false;

            LatencyMonitorButton = factory.ButtonFactory.Create(globalMediaContainer.MediaSet, _configurator.PauseScreenLatencyMonitorButtonName, null, null, _window);
            LatencyMonitorButton.ButtonDepressed = factory.GraphicFactory.Create(globalMediaContainer.MediaSet, _configurator.PauseScreenLatencyMonitorButtonName, LatencyMonitorButton, false);
            LatencyMonitorButton.ButtonDepressed.Resize(.9, true);
            LatencyMonitorButton.ButtonDepressed.Visible = false;
            LatencyMonitorButton.ButtonDepressed.Location = new Point(11, 1.5);
            // Starts 10 right of the middle (x 300 for width 580), leaving a 20-pixel gap between
            // the two bottom buttons.
            LatencyMonitorButton.Location = new Point(((_window.Width / 2) + 10), (_window.Height - LatencyMonitorButton.Height) - 8);
            // Wired to PressBegan rather than Pressed, unlike the other two buttons; Dispose
            // detaches it from the same event.
            LatencyMonitorButton.PressBegan += LatencyMonitorButtonPressed;
            LatencyMonitorButton.Visible = false;

            LatencyMonitorScreen = new LatencyMonitorScreen(factory, latencyMonitor, globalMediaContainer, logger, configurator, verticalScrollPaneFactory, sessionData, prefs, cloud);

            _window.SetLayer(SpriteConstants.UILayer);
        }

        private void LatencyMonitorButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            LatencyMonitorScreen.ShowWindow();
        }

        private void SendButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Disabling and graying block a second send until ShowWindow ungrays and re-enables
            // the button.
            SendButton.Disable();
            SendButton.Gray();
            // Sends the text as displayed, minus matches of the bold-tag regex.
            string text = HtmlParse.RgxBoldTag.Replace(_troubleshootingText.GetText(), string.Empty);
            SendInfoToEngine(text);
        }

        private void OnStateManagerCaughtException(object sender, EventArgs args)
        {
            // Uses freshly fetched info rather than the displayed text, since the window may never
            // have been shown.
            string text = HtmlParse.RgxBoldTag.Replace(GetTroubleshootingInformation(), string.Empty);
            SendInfoToEngine(text);
        }

        private void SendInfoToEngine(string text)
        {
            // Logged at ERROR under a banner header.
            _logger.ForceLogToEngine(LogLevel.ERROR, "\n\n****** Troubleshooting info ******\n" + text);
        }

        public void ShowWindow()
        {
            // Info is fetched anew on each show, so the panel reflects the state at that moment.
            _troubleshootingText.SetText(GetTroubleshootingInformation().Trim());
            // Shrinks the font by 0.1 while the text's bottom comes within 10 of the send button's
            // top, and stops once the size is no longer above 10.1. Starting from 16, that takes
            // at most about 59 steps and ends near 10, even if the text still overlaps.
            while(_troubleshootingText.ScreenLocation.Y + _troubleshootingText.Height > SendButton.ScreenLocation.Y - 10 && _troubleshootingText.FontSize > 10.1)
            {
                _troubleshootingText.FontSize = _troubleshootingText.FontSize - 0.1;
            }
            _window.Visible = true;
            ExitButton.Visible = true;
            ExitButton.Enable();
            SendButton.Visible = true;
            SendButton.Ungray();
            SendButton.Enable();
            LatencyMonitorButton.Visible = true;
            LatencyMonitorButton.Enable();
        }

        private string GetTroubleshootingInformation()
        {
            return _troubleshootingInfo.Info;
        }

        public void HideWindow(object sender, PressEventArgs pressEventArgs)
        {
            _window.Visible = false;
            ExitButton.Visible = false;
            ExitButton.Disable();
            SendButton.Visible = false;
            SendButton.Disable();
            LatencyMonitorButton.Visible = false;
            LatencyMonitorButton.Disable();
            // Restores the starting size so the next ShowWindow fits the text from 16 again.
            _troubleshootingText.FontSize = 16;
        }

        public void Dispose()
        {
            // Unsubscribing stops exception-triggered sends once the screen is disposed.
            if (_stateManager != null)
            {
                _stateManager.ExceptionCaught -= OnStateManagerCaughtException;
            }

            if (ExitButton != null)
            {
                ExitButton.Pressed -= HideWindow;
                ExitButton.Dispose();
                ExitButton = null;
            }
            if (SendButton != null)
            {
                SendButton.Pressed -= SendButtonPressed;
                SendButton.Dispose();
                SendButton = null;
            }
            if (LatencyMonitorButton != null)
            {
                LatencyMonitorButton.PressBegan -= LatencyMonitorButtonPressed;
                LatencyMonitorButton.Disable();
                LatencyMonitorButton = null;
            }

        }
    }
}
