/*
 * Builds a hidden privacy-policy panel and fills it from the network the first time it is shown.
 * The constructor creates a transparent full-screen mask, a white window parented to it, an exit
 * button, and a scroll pane holding a single text item that starts as the loading string.
 * ShowWindow checks whether that text is still the loading string and, if so, issues a GET whose
 * continuation, PrivacyDownloadDoneTask, replaces it with the downloaded content or the fallback
 * message. ShowWindow then makes every part visible. HideWindow, which the exit button's Pressed
 * event calls, hides them again and disables the button, and Dispose detaches and releases that
 * button.
 */
using System;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using FontFamily = QuaviTix.FontFamily;

using QuaviTix.Tasks;
// ReSharper disable CheckNamespace

namespace SelvoVel
{
    public class PrivacyScreen : IDisposable
    {
        /// <summary>
        /// Host and path without a scheme; PrivacyPolicyUrl prefixes http or https.
        /// </summary>
        private string _privacyPolicyUrlPath = "media.vendor.example/privacypolicy.txt";
        private string _defaultPrivacyPolicy = "The privacy policy is currently unavailable. Try again later or visit http://vendor.example/privacy";
        /// <summary>
        /// Also serves as the marker that no download has finished yet: ShowWindow compares the
        /// displayed text with it to decide whether to fetch.
        /// </summary>
        private string _loadingString = "Loading...";

        private readonly IRestClientFactory _restClientFactory;
        private readonly IApplication _application;

        private readonly IRectangleSprite _mask;
        private readonly IRectangleSprite _window;
        private readonly IVerticalScrollPane _scrollPane;
        private readonly IText _privacyText;

        /// <summary>
        /// The three scroll accessors return null rather than throw when no scroll pane exists.
        /// </summary>
        public ISprite ScrollUpButton { get { return (_scrollPane != null) ? _scrollPane.UpButton : null; } }
        public ISprite ScrollDownButton { get { return (_scrollPane != null) ? _scrollPane.DownButton : null; } }
        public ISprite ScrollSliderBar { get { return (_scrollPane != null) ? _scrollPane.SliderButton : null; } }

        public IButtonSprite ExitButton;

        private string PrivacyPolicyUrl
        {
            get
            {
                // A null application falls back to plain http.
                if(_application != null && _application.ForceHttps)
                {
                    return "https://" + _privacyPolicyUrlPath;
                }
                return "http://" + _privacyPolicyUrlPath;
            }
        }

        public PrivacyScreen(IFactory factory, GlobalMediaContainer globalMediaContainer, IRestClientFactory restClientFactory, IVerticalScrollPaneFactory scrollPaneFactory, IApplication application)
        {
            _restClientFactory = restClientFactory;
            _application = application;

            // An 800x600 mask with zero alpha is invisible but covers the whole screen at a high
            // ZIndex. The window is parented to it, and the other sprites hang off the window.
            _mask = factory.RectangleFactory.Create(new Rect(0, 0, 800, 600));
            _mask.SetColor(new Color(0, 0, 0, 0));
            _mask.ZIndex = 1905;
            _mask.Visible = false;
            _mask.Enable();
            _mask.SpriteController.Name = "Privacy Policy Window Mask";

            // The window spans x 105 to 685 and the full 600 height of the mask.
            _window = factory.RectangleFactory.Create(new Rect(105, 0, 580, 600), _mask);
            _window.SetColor(Colors.White);
            _window.Visible = false;
            _window.SpriteController.Name = "Privacy Policy Window";

            ExitButton = factory.ButtonFactory.Create(globalMediaContainer.MediaSet, "PauseScreen_exit_icon", null, null, _window);
            // The depressed look uses the same icon scaled to 0.9 and offset by 1.8 inside the
            // button, and stays hidden until the button shows it.
            ExitButton.ButtonDepressed = factory.GraphicFactory.Create(globalMediaContainer.MediaSet, "PauseScreen_exit_icon", ExitButton, false);
            ExitButton.ButtonDepressed.Resize(.9, true);
            ExitButton.ButtonDepressed.Visible = false;
            ExitButton.ButtonDepressed.Location = new Point(1.8, 1.8);
            // Places the button at x 540 of the 580-wide window, in its top-right corner.
            ExitButton.Location = new Point(540, 0);
            ExitButton.Pressed += HideWindow;
            ExitButton.Visible = false;

            // 510x540 at (30,30) makes the pane end at x 540 and y 570, inside the 580x600 window.
            _scrollPane = scrollPaneFactory.Create(510, 540);
            _scrollPane.Visible = false;
            _scrollPane.Location = new Point(30, 30);

            

            // The pane copies the window colour, so its background matches the white window.
            _scrollPane.PaneBackgroundColor = _window.GetColor();
            _scrollPane.ChangeParentTo(_window);

            _privacyText = factory.TextFactory.Create(_loadingString);
            _privacyText.SetColor(new Color(34, 71, 87));
            _privacyText.Location = new Point(50, 25);
            _privacyText.FontSize = 12;
            _privacyText.FontFamily = FontFamily.Verdana;
            _privacyText.Width = 512;
            _privacyText.Visible = false;
            _scrollPane.AddItem(_privacyText, 0, 0);

            _mask.SetLayer(SpriteConstants.UILayer);
        }

        public void ShowWindow()
        {
            if(_privacyText.GetText() == _loadingString)
            {
                IRestClient request = _restClientFactory.Create(HttpVerb.GET,
                    PrivacyPolicyUrl);
                // ExecuteSynchronously runs PrivacyDownloadDoneTask on whichever thread completes
                // the request task. The flags are named for running the callback on the main
                // update thread and sending no session id. If ShowWindow is called again before
                // the response arrives, the text is still the loading string, so another request
                // starts.
                request.Execute((CallFlags.RunCallbackInMainUpdateThread | CallFlags.CallNoSessionId)).ContinueWith(PrivacyDownloadDoneTask,
                    TaskContinuationOptions.ExecuteSynchronously);
            }
            
            _mask.Visible = true;
            _window.Visible = true;
            _scrollPane.Visible = true;
            _scrollPane.UpButton.Visible = true;
            _scrollPane.DownButton.Visible = true;
            _scrollPane.SliderButton.Visible = true;
            _privacyText.Visible = true;
            ExitButton.Visible = true;
            ExitButton.Enable();
        }

        private void PrivacyDownloadDoneTask(Task<RestResponse> task)
        {
            // Either outcome replaces the loading string, so later ShowWindow calls never download
            // again, even after a failure.
            if (task != null && task.Result.IsSuccess)
            {
                _privacyText.SetText(task.Result.Content);
                // Only the success path recomputes the scroll range for the new content length.
                _scrollPane.UpdateMaxScrollLoc();
            }
            else
            {
                _privacyText.SetText(_defaultPrivacyPolicy);
            }
        }

        public void HideWindow(object sender, PressEventArgs pressEventArgs)
        {
            _mask.Visible = false;
            _window.Visible = false;
            _scrollPane.Visible = false;
            _scrollPane.UpButton.Visible = false;
            _scrollPane.DownButton.Visible = false;
            _scrollPane.SliderButton.Visible = false;
            _privacyText.Visible = false;
            ExitButton.Visible = false;
            ExitButton.Disable();
        }

        public void Dispose()
        {
            if (ExitButton == null)
            {
                return;
            }
            ExitButton.Pressed -= HideWindow;
            ExitButton.Dispose();
            ExitButton = null;
        }
    }
}
