/*
 * Builds and runs a pop-up "Network Health" window. The window lists one row per network monitor,
 * showing its status, current and longest latency and last error, and each row updates as its
 * monitor raises change events. The constructor creates every sprite hidden. ShowWindow fills the
 * rows through BuildList when the "LatencyMonitorEnabled" preference is set, then reveals
 * everything, and HideWindow stops, removes and disposes the rows. The slider writes that
 * preference and tears the rows down or rebuilds them at once, and the send button turns all rows
 * into one text report for the logger. The _items list is the state that the toggle, the send
 * handler, the lookups and HideWindow all walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// Dispose sets the public button and slider fields to null, so nothing should call into the
    /// screen after it.
    /// </summary>
    public class LatencyMonitorScreen
    {
        readonly IRectangleSprite _latencyWindow;
        public IButtonSprite ExitButton;
        public IButtonSprite SendButton;
        readonly IText _enabledLabel;
        /// <summary>
        /// The three captive-portal monitors that BuildList creates on each build when not in a
        /// browser; HideWindow stops them and clears these fields, so each set lives only while the
        /// window is open.
        /// </summary>
        private INetworkMonitor _google;
        private INetworkMonitor _apple;
        private INetworkMonitor _microsoft;
        private readonly INetworkMonitorFactory _networkMonitorFactory;
        private readonly ILogger _logger;
        /// <summary>
        /// The rows of the current build. BuildList replaces this with a new list every time, and
        /// after HideWindow it still holds the disposed rows until the next build.
        /// </summary>
        private List<LatencyItem> _items;
        private readonly ILatencyMonitor _latencyMonitor;
        readonly IRectangleSprite _scrollPanel;
        private readonly IFactory _factory;
        readonly IVerticalScrollPane _scrollPane;
        private readonly ISessionData _sessionData;
        readonly IText _title;
        readonly IRectangleSprite _mask;
        public PreferenceScreenSliderButton Disabled;
        private readonly IPreferences _prefs;
        readonly IRectangleSprite _background;
        private readonly ICloudUrlProvider _cloud;


        public LatencyMonitorScreen(IFactory factory, ILatencyMonitor latencyMonitor, GlobalMediaContainer globalMediaContainer, ILogger logger, ProductConfigurator configurator, IVerticalScrollPaneFactory scrollPaneFactory,ISessionData sessonData,IPreferences prefs, ICloudUrlProvider cloud)
        {
            _factory = factory;
            _sessionData = sessonData;
            _latencyMonitor = latencyMonitor;
            _networkMonitorFactory = factory.NetworkMonitorFactory;
            _logger = logger;
            _prefs = prefs;
            _cloud = cloud;


            // A fully transparent 800x600 rectangle at ZIndex 2000 that is the root of the sprite
            // tree built below; it is the sprite moved onto the UI layer at the end of the
            // constructor.
            _mask = factory.RectangleFactory.Create(new Rect(0, 0, 800, 600));
            _mask.SetColor(new Color(0, 0, 0, 0));
            _mask.ZIndex = 2000;
            _mask.Visible = false;
            _mask.Enable();
            _mask.SpriteController.Name = "Network Latency Window Mask";
            //window
            _latencyWindow = factory.RectangleFactory.Create(new Rect(95, 0, 600, 600), _mask);
            _latencyWindow.SetColor(Colors.White);
            _latencyWindow.Visible = false;
            _latencyWindow.SpriteController.Name = "Network Latency Window";
            //scroll panel
            _scrollPanel = factory.RectangleFactory.Create(new Rect(10, 60, 580, 490), _latencyWindow);
            _scrollPanel.SetColor(Colors.White);
            _scrollPanel.Visible = false;
            _scrollPanel.SpriteController.Name = "Network Latency Scroll Placement Panel";
            _scrollPane = scrollPaneFactory.Create(_scrollPanel.Width, _scrollPanel.Height);
            _scrollPane.Visible = false;
            _scrollPane.PaneBackgroundColor = Colors.White;
            _scrollPane.ChangeParentTo(_scrollPanel);

            //title
            _title = factory.TextFactory.Create("Network Health",_latencyWindow);
            _title.Location = new Point(10,5);
            _title.Visible = false;
            // The title, the label, the slider background and both buttons take the pane's ZIndex
            // plus one so they draw above the scroll pane.
            _title.ZIndex = _scrollPane.ZIndex+1;
            _title.SetColor(new Color(34,71,87));
            _title.FontSize = 24;

            //enabled text
            _enabledLabel = factory.TextFactory.Create("Enabled",_latencyWindow);
            _enabledLabel.Location = new Point(15, 38);
            _enabledLabel.Visible = false;
            _enabledLabel.ZIndex = _scrollPane.ZIndex + 1;
            _enabledLabel.SetColor(new Color(34, 71, 87));
            _enabledLabel.FontSize = 12;

            //preference button
            _background = factory.RectangleFactory.Create(new Rect(38, 75, 37, 16), _latencyWindow);
            _background.SetColor(Colors.White);
            _background.Visible = false;
            _background.ZIndex = _scrollPane.ZIndex + 1;
            var disabled = factory.GraphicFactory.Create(globalMediaContainer.MediaSet, "Settings_Disabled");
            disabled.Resize(27, 16);
            var enabled = factory.GraphicFactory.Create(globalMediaContainer.MediaSet, "Settings_Enabled");
            enabled.Resize(27, 16);
            // The slider's starting state comes from the stored preference; only its
            // DoneButtonPressed handler below changes that preference.
            Disabled = new PreferenceScreenSliderButton(_background, enabled, disabled, IsEnabled());
            Disabled.Location=new Point(75,38);

            Disabled.Enable();
            Disabled.Visible = false;
            Disabled.DoneButtonPressed += Disabled_DoneButtonPressed;


            //exit button
            ExitButton = factory.ButtonFactory.Create(globalMediaContainer.MediaSet, @"PauseScreen_exit_icon", null, null, _latencyWindow);
            // The depressed image is the same icon scaled to 90% and offset by 1.8 px, so a press
            // shows a slightly smaller icon; Pressed is wired straight to HideWindow, whose
            // signature matches the event.
            ExitButton.ButtonDepressed = factory.GraphicFactory.Create(globalMediaContainer.MediaSet, @"PauseScreen_exit_icon", ExitButton);
            ExitButton.ButtonDepressed.Resize(.9, true);
            ExitButton.ButtonDepressed.Visible = false;
            ExitButton.ButtonDepressed.Location = new Point(1.8, 1.8);
            ExitButton.Location = new Point(560, 0);
            ExitButton.Pressed += HideWindow;
            ExitButton.Visible = false;
            ExitButton.ZIndex = _scrollPane.ZIndex + 1;

            //send button
            SendButton = factory.ButtonFactory.Create(globalMediaContainer.MediaSet, configurator.PauseScreenSendButtonName, null, null, _latencyWindow);
            SendButton.ButtonDepressed = factory.GraphicFactory.Create(globalMediaContainer.MediaSet, configurator.PauseScreenSendButtonName, SendButton);
            SendButton.ButtonDepressed.Resize(.9, true); ;
            SendButton.ButtonDepressed.Visible = false;
            SendButton.ButtonDepressed.Location = new Point(11, 1.5);
            SendButton.Location = new Point(219, 555);
            // Send starts disabled and grayed. ShowWindow and the toggle enable it only while
            // monitoring is enabled.
            SendButton.Disable();
            SendButton.Gray();
            SendButton.Pressed += SendButtonPressed;
            SendButton.Visible = false;
            SendButton.ZIndex = _scrollPane.ZIndex + 1;
            _mask.SetLayer(SpriteConstants.UILayer);
        }

        /// <summary>
        /// These return null only when the pane is null; since _scrollPane is readonly and set in
        /// the constructor, they normally expose the pane's own arrow and slider sprites.
        /// </summary>
        public ISprite ScrollUpButton { get { return _scrollPane?.UpButton; } }
        public ISprite ScrollDownButton { get { return _scrollPane?.DownButton; } }
        public ISprite ScrollSliderBar { get { return _scrollPane?.SliderButton; } }

        private bool IsEnabled()
        {
            return _prefs.GetBoolean("LatencyMonitorEnabled");
        }

        /// <summary>
        /// The new preference value is true exactly when the graphic raising the event is the
        /// "Settings_Disabled" image, so pressing the slider while it shows disabled turns
        /// monitoring on, and any other image turns it off.
        /// </summary>
        private void Disabled_DoneButtonPressed(object sender, PressEventArgs e)
        {
            var graphic = sender as IGraphic;
            bool toggleValuse = graphic.MediaName == @"Settings_Disabled";
            _prefs.SetBoolean("LatencyMonitorEnabled", toggleValuse);
            if (toggleValuse==false)
            {
                // The off path walks the current _items, so it relies on BuildList having run,
                // which happens when the window was shown or toggled on while enabled.
                foreach (var item in _items)
                {
                    // Set before Stop so that the later Dispose in HideWindow also disposes this
                    // monitor, even for rows not flagged temporary, except monitors shared from the
                    // latency monitor's Networks. The rows leave the pane here but stay in _items
                    // until then.
                    item.ShuttingDown = !_latencyMonitor.Networks.Any(n => n == item.Monitor);
                    item.Monitor.Stop();
                    _scrollPane.RemoveItem(item);
                }
                SendButton.Disable();
                SendButton.Gray();
            }
            else
            {
                // The on path builds a fresh row list and starts every row's monitor, including
                // the shared ones taken from the latency monitor's Networks.
                BuildList();
                foreach (var item in _items)
                {
                    item.Monitor.Start();
                }
                SendButton.Enable();
                SendButton.Ungray();
            }
        }

        /// <summary>
        /// Send disables itself at once, so each press logs one report; ShowWindow or the toggle
        /// make it pressable again.
        /// </summary>
        void SendButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            SendButton.Disable();
            SendButton.Gray();
            var report = string.Empty;
            //loop through list
            foreach (var item in _items)
            {
                // Each row adds a block such as "\n<uri>\nServiceType: MediaServer\nCurrent
                // Status: Up\nCurrent Latency: 120 ms\nLongest Latency: 900 ms at <time>\n", and
                // an "Error Info" line follows only when the monitor has a non-empty LastError.
                report += "\n" + item.Monitor.Uri.AbsoluteUri +
                          "\nServiceType: " + item.Monitor.ServiceType +
                          "\nCurrent Status: " + item.Monitor.Status +
                          "\nCurrent Latency: " + item.Monitor.ReplyTimeInMilliseconds + " ms" +
                          "\nLongest Latency: " + item.Monitor.LongestLatency + " ms at " + item.Monitor.WhenLongestLatencyHappened + "\n";
                if (!string.IsNullOrEmpty(item.Monitor.LastError))
                {
                    report += "Error Info: " + item.Monitor.LastError + " at " + item.Monitor.WhenErrorHappened+"\n";
                }
            }

            //call ilogger
            _logger.ForceLogToEngine(LogLevel.Info, "\n\n****** Latency info ******\n"+report);
        }

        /// <summary>
        /// Rebuilds _items and the pane's rows in a fixed order: the latency monitor's own
        /// networks, then captive-portal monitors when not in a browser, then default sync, cloud
        /// and media rows only if the first group was empty, and finally every listed media server
        /// not already present.
        /// </summary>
        void BuildList()
        {
            _items = new List<LatencyItem>();
            var yOffset = 0;
            var anyItems = false;
            //first we need to add the business servers,ej:Google, CNN
            foreach (var network in _latencyMonitor.Networks)
            {
                // Rows for shared networks sit at x=20 and y=2+50n and are not temporary, so
                // disposing the row leaves the monitor to the latency monitor. The immediate
                // Monitor_TimeChangedDelegate call replaces the raw number with colored "N ms"
                // text.
                LatencyItem latencyItem = new LatencyItem(_factory,new Point(20,2+yOffset), network,_latencyWindow,_scrollPane);
                latencyItem.Monitor_TimeChangedDelegate(network.ReplyTimeInMilliseconds);
                _items.Add(latencyItem);
                yOffset += 50;
                _scrollPane.AddItem(latencyItem);

            }
            // anyItems records only whether Networks gave rows. The captive-portal rows added next
            // do not count, so the defaults appear exactly when Networks is empty.
            if (_items.Count > 0)
            {
                anyItems = true;
            }

            //now we add the apple, google, and Microsoft servers
            //only if we are not dealing with the browser

            if (!_latencyMonitor.IsBrowser)
            {
                // These rows pass temporary=true, so disposing a row also disposes its monitor.
                // With HTTPS, AppleHTTPS and MicrosoftHTTPS (stored in _google) give two rows and
                // the Microsoft row is skipped; otherwise Apple, Microsoft and Google give three.
                // With two network rows, yOffset is 100, so the captive rows go to y 110, 160 and
                // 210.
                _apple = _networkMonitorFactory.Create(_latencyMonitor.IsHTTPs
                    ? CaptivePortalDetectionMethod.AppleHTTPS
                    : CaptivePortalDetectionMethod.Apple, _prefs, ServiceType.BusinessLogic,_logger);
                var apple = new LatencyItem(_factory, new Point(10, 10 + yOffset), _apple, _latencyWindow,_scrollPane, true);
                apple.Monitor_TimeChangedDelegate(_apple.ReplyTimeInMilliseconds);
                _items.Add(apple);
                yOffset += 50;
                _scrollPane.AddItem(apple);

                if (!_latencyMonitor.IsHTTPs)
                {
                    _microsoft = _networkMonitorFactory.Create(CaptivePortalDetectionMethod.Microsoft, _prefs, ServiceType.BusinessLogic,_logger);
                    var microsoft = new LatencyItem(_factory, new Point(10, 10 + yOffset), _microsoft, _latencyWindow, _scrollPane, true);
                    microsoft.Monitor_TimeChangedDelegate(_microsoft.ReplyTimeInMilliseconds);
                    _items.Add(microsoft);
                    yOffset += 50;
                    _scrollPane.AddItem(microsoft);
                }

                _google = 
                    _networkMonitorFactory.Create(
                        _latencyMonitor.IsHTTPs
                            ? CaptivePortalDetectionMethod.MicrosoftHTTPS
                            : CaptivePortalDetectionMethod.Google, _prefs, ServiceType.BusinessLogic,_logger);
                var google = new LatencyItem(_factory, new Point(10, 10 + yOffset), _google, _latencyWindow, _scrollPane, true);
                google.Monitor_TimeChangedDelegate(_google.ReplyTimeInMilliseconds);
                _items.Add(google);
                _scrollPane.AddItem(google);
            }
            // The default rows below are not temporary and get no initial
            // Monitor_TimeChangedDelegate call, so their latency shows the bare reply time until
            // the monitor first raises TimeChanged.
            if (anyItems == false)
            {//nothing was added so we want to add some extra default ones
                //default syn
                if (_prefs.HasKey("EngineAddress_sync") && _prefs.GetString("EngineAddress_sync")!=string.Empty)
                {
                    var item = _prefs.GetString("EngineAddress_sync");
                    var syncNetwork = _factory.NetworkMonitorFactory.Create(new Uri("http://" + item + "/version"), _prefs, ServiceType.Syncronization,_logger);
                    var syncItem = new LatencyItem(_factory, new Point(10, 10 + yOffset), syncNetwork, _latencyWindow,_scrollPane);
                    _items.Add(syncItem);
                    _scrollPane.AddItem(syncItem);
                }
                //default cloud
                if (_prefs.HasKey("CloudSiteCode_sync") && _prefs.GetString("CloudSiteCode_sync") != string.Empty)
                {
                    // A non-empty cloud site code adds three rows probing the "/info" path of the
                    // log, sequencer and manager APIs, all tagged ServiceType.Logging.
                    var log = _factory.NetworkMonitorFactory.Create(new Uri(_cloud.LogApi + "/info"),_prefs,ServiceType.Logging,_logger);
                    var item = new LatencyItem(_factory, new Point(10, 10 + yOffset), log, _latencyWindow, _scrollPane);
                    _items.Add(item);
                    _scrollPane.AddItem(item);

                    var sequencer =_factory.NetworkMonitorFactory.Create(new Uri(_cloud.SequencerApi + "/info"),_prefs,ServiceType.Logging,_logger);
                    var sequencerItem = new LatencyItem(_factory, new Point(10, 10 + yOffset), sequencer, _latencyWindow, _scrollPane);
                    _items.Add(sequencerItem);
                    _scrollPane.AddItem(sequencerItem);

                    var manager = _factory.NetworkMonitorFactory.Create(new Uri(_cloud.ManagerApi + "/info"), _prefs,ServiceType.Logging,_logger);
                    var managerItem = new LatencyItem(_factory, new Point(10, 10 + yOffset), manager, _latencyWindow, _scrollPane);
                    _items.Add(managerItem);
                    _scrollPane.AddItem(managerItem);
                }
                //default media
                var media = _factory.NetworkMonitorFactory.Create(new Uri("https://media.example/media/connectivitycheck.txt"), _prefs, ServiceType.MediaServer,_logger);
                var mediaItem = new LatencyItem(_factory, new Point(10, 10 + yOffset), media, _latencyWindow, _scrollPane);
                _items.Add(mediaItem);
                _scrollPane.AddItem(mediaItem);
                //is other media server in list
                if (!string.IsNullOrEmpty(_sessionData.MediaServerInfo.BestMediaServer) && !_sessionData.MediaServerInfo.BestMediaServer.Contains("media.example"))
                {
                    var media2 = _factory.NetworkMonitorFactory.Create(new Uri(_sessionData.MediaServerInfo.BestMediaServer + "/connectivitycheck.txt"), _prefs, ServiceType.MediaServer,_logger);
                    var mediaItem2 = new LatencyItem(_factory, new Point(10, 10 + yOffset), media2, _latencyWindow, _scrollPane);
                    _items.Add(mediaItem2);
                    _scrollPane.AddItem(mediaItem2);
                }
            }
            //now let us add all the MediaServers from the mince in the scroll pane

            foreach (var mediaServer in _sessionData.MediaServerInfo.MediaServers)
            {
                // HTTPS URLs on port 8443 are skipped. The scheme test is case-insensitive through
                // ToLower, while the port test is a plain substring match.
                if (mediaServer.Url.ToLower().StartsWith("https://") && mediaServer.Url.Contains(":8443"))
                {
                    continue;
                }
                // A server is skipped when some row's monitor Uri equals the server's Url parsed
                // as a Uri. A Url that is not an absolute URI makes the Uri constructor throw
                // UriFormatException.
                if(!ContainsUri(new Uri(mediaServer.Url)))
                {
                    var media2 = _networkMonitorFactory.Create(new Uri(mediaServer.Url + "/connectivitycheck.txt"), _prefs, ServiceType.MediaServer,_logger);
                    var mediaItem2 = new LatencyItem(_factory, new Point(10, 10 + yOffset), media2, _latencyWindow,_scrollPane);
                    _items.Add(mediaItem2);
                    _scrollPane.AddItem(mediaItem2);
                }
            }
            // Recomputes the pane's scroll limit now that all rows, and so the total content
            // height, are known.
            _scrollPane.UpdateMaxScrollLoc();
        }




        /// <summary>
        /// The list is built only when monitoring is enabled. When it is disabled, the window opens
        /// with an empty pane and the send button stays as it was.
        /// </summary>
        public void ShowWindow()
        {
            if (IsEnabled())
            {
                BuildList();
                _scrollPane.UpdateMaxScrollLoc();
            }
            _mask.Visible = true;
            _latencyWindow.Visible = true;
            _title.Visible = true;
            _enabledLabel.Visible = true;
            ExitButton.Visible = true;
            ExitButton.Enable();
            SendButton.Visible = true;
            if (IsEnabled())
            {
                SendButton.Enable();
                SendButton.Ungray();
            }
            Disabled.Visible = true;
            Disabled.Enable();
            _background.Visible = true;
            _scrollPanel.Visible = true;
            _scrollPane.Visible = true;
            _scrollPane.UpButton.Visible = true;
            _scrollPane.DownButton.Visible = true;
            _scrollPane.SliderButton.Visible = true;
        }

        /// <summary>
        /// Returns the row whose monitor's AbsoluteUri exactly matches the best media server
        /// string, or null when none does, as List.Find returns the default.
        /// </summary>
        private LatencyItem GetBestMediaServer()
        {
            return _items.Find(i => i.Monitor.Uri.AbsoluteUri == _sessionData.MediaServerInfo.BestMediaServer);
        }

        bool ContainsUri(Uri uri)
        {
            // Uses Uri equality, not string comparison, between each row's monitor Uri and the
            // given one.
            return _items.Any(i => i.Monitor.Uri == uri);
        }

        /// <summary>
        /// Stops the captive-portal monitors and clears their fields so the next BuildList creates
        /// new ones. Then it hides every sprite and removes and disposes each row; temporary rows
        /// and rows marked ShuttingDown dispose their monitors, and the rest leave theirs to the
        /// latency monitor.
        /// </summary>
        public void HideWindow(object sender, PressEventArgs pressEventArgs)
        {
            ExitButton.Disable();
            if (_apple != null) _apple.Stop();
            if (_microsoft != null) _microsoft.Stop();
            if (_google != null) _google.Stop();
            _apple = null;
            _google = null;
            _microsoft = null;
            ExitButton.Visible = false;
            ExitButton.Disable();
            SendButton.Visible = false;
            SendButton.Disable();
            _latencyWindow.Visible = false;
            _latencyWindow.Disable();
            Disabled.Visible = false;
            Disabled.Disable();
            _latencyWindow.Visible = false;
            _background.Visible = false;
            _title.Visible = false;
            _enabledLabel.Visible = false;
            _scrollPanel.Visible = false;
            _scrollPane.UpButton.Visible = false;
            _scrollPane.DownButton.Visible = false;
            _scrollPane.SliderButton.Visible = false;
            _mask.Visible = false;
            // _items is still null if the window was never shown or toggled on while enabled, for
            // example when it was opened while disabled.
            if (_items != null)
                foreach (var item in _items)
                {
                    _scrollPane.RemoveItem(item);
                    item.Dispose();
                }
        }

        /// <summary>
        /// Releases only the three public controls, unhooking each handler before disposing the
        /// control. Each field is set to null, so a second call skips it.
        /// </summary>
        public void Dispose()
        {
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
            if (Disabled != null)
            {
                Disabled.DoneButtonPressed -= Disabled_DoneButtonPressed;
                Disabled.Dispose();
                Disabled = null;
            }
        }

        /// <summary>
        /// One row in the pane: a white panel of text sprites that reflect one monitor. It stays
        /// current through four monitor event subscriptions, and it forwards position, size and
        /// parenting to its panel so the scroll pane can lay it out.
        /// </summary>
        class LatencyItem : IDisposable, IVisibleComponent, ILatencyItem
        {
            readonly IRectangleSprite _panel;
            private const int PanelDefaultHeight = 37;
            public IText name { get; private set; }

            IText serviceType { get; set; }

            public IText status { get; private set; }
            IText statusLabel { get; set; }
            public IText latency { get; private set; }
            IText latencyLabel { get; set; }
            public IText LongestLatency { get; private set; }
            IText LongestLatencyLabel { get; set; }
            public IText ErrorText { get; private set; }
            IText ErrorTextLabel { get; set; }
            public INetworkMonitor Monitor { get; private set; }

            readonly IVerticalScrollPane _scrollPane;
            /// <summary>
            /// temporary marks a row that owns its monitor; ShuttingDown is set by the toggle-off
            /// path. Either one makes Dispose dispose the monitor as well.
            /// </summary>
            bool temporary { get; set; }
            public bool ShuttingDown { get; set; }

            public LatencyItem(IFactory factory, Point location, INetworkMonitor network, ISprite parent, IVerticalScrollPane scrollPane, bool temporary = false)
            {
                this.temporary = temporary;
                ShuttingDown = false;
                _scrollPane = scrollPane;
                // The panel starts at 520x37 and is then moved to the given location; the caller
                // adds the row to the scroll pane.
                _panel = factory.RectangleFactory.Create(new Rect(10, 10, 520, PanelDefaultHeight), parent);
                _panel.SetColor(Colors.White);
                _panel.Location = location;
                Monitor = network;

                name = factory.TextFactory.Create("<b>" + network.Uri.Host + "</b>", _panel);
                name.FontSize = 12;
                name.Location = new Point(2, 2);
                name.SetColor(new Color(34, 71, 87));

                serviceType = factory.TextFactory.Create(network.ServiceType.ToString(),_panel);
                serviceType.FontSize = 12;
                // The service type sits 20 px right of the name's measured width, so the name text
                // must be created first.
                serviceType.Location = new Point(name.Width+20, 2 );
                serviceType.SetColor(new Color(101, 212, 255));

                statusLabel = factory.TextFactory.Create("Status:",_panel);
                statusLabel.Location = new Point(5, 20);
                statusLabel.SetColor(new Color(34, 71,87));
                statusLabel.FontSize = 10;

                // Up shows as "Online" in green. Any other status shows its enum name in red,
                // including Unknown, which the status handler later shows as "Checking Status" in
                // orange.
                var s = network.Status.ToString();
                var c = Colors.Red;

                if (network.Status == NetStatus.Up)
                {
                    s = "Online";
                    c = Colors.Green;
                }
                status = factory.TextFactory.Create(s, _panel);
                status.FontSize = 10;
                status.SetColor(c);
                status.Location = new Point(50, 20);

                latencyLabel = factory.TextFactory.Create("Current Latency:" ,_panel);
                latencyLabel.FontSize = 10;
                latencyLabel.Location = new Point(150, 20);
                latencyLabel.SetColor(new Color(34,71,87));
                // The first latency text is the bare number without "ms" until
                // Monitor_TimeChangedDelegate rewrites it.
                latency = factory.TextFactory.Create(network.ReplyTimeInMilliseconds.ToString(),_panel);
                latency.FontSize = 10;
                latency.Location = new Point(235, 20);

                LongestLatencyLabel = factory.TextFactory.Create("Longest Latency:",_panel);
                LongestLatencyLabel.FontSize = 10;
                LongestLatencyLabel.Location = new Point(280, 20);
                LongestLatencyLabel.SetColor(new Color(34, 71, 87));
                // The cast truncates toward zero, so a longest latency of 1234.7 shows "1234 ms -
                // <when>" in red.
                var LtText = string.Format("{0} ms - {1}", (int)network.LongestLatency,
                    network.WhenLongestLatencyHappened);
                LongestLatency = factory.TextFactory.Create(LtText,_panel);
                LongestLatency.FontSize = 10;
                LongestLatency.Location = new Point(375, 20);
                LongestLatency.SetColor(getColor(network.LongestLatency));

                var error = string.Empty;
                if (!string.IsNullOrEmpty(network.LastError))
                {
                    error = "Error Happened: " + network.WhenErrorHappened;
                }
                // The error label and error text are always created, even when empty, so Dispose
                // can release them unconditionally and the error handler can fill them in later.
                ErrorTextLabel = factory.TextFactory.Create(error,_panel);
                ErrorTextLabel.FontSize = 10;
                ErrorTextLabel.Location = new Point(15, 32);
                ErrorTextLabel.SetColor(Colors.Red);
                ErrorText = factory.TextFactory.Create(network.LastError, _panel);
                ErrorText.FontSize = 10;
                ErrorText.WordWrap = true;
                ErrorText.Width = 480;
                ErrorText.Location = new Point(15, 44);
                ErrorText.SetColor(Colors.Red);
                if (!string.IsNullOrEmpty(network.LastError))
                {
                    // With an error the panel grows by both text heights plus 5; for example,
                    // heights of 14 and 12 take it from 37 to 68.
                    _panel.Height = _panel.Height + ErrorText.Height + ErrorTextLabel.Height + 5;
                }

                // Dispose removes these same four handlers; a row built on a shared monitor must
                // do so, because that monitor outlives the row.
                network.LongestTimeChangedDelegate += Monitor_LongestTimeChangedDelegate;
                network.ErrorChangedDelegate += Monitor_ErrorChangedDelegate;
                network.TimeChangedDelegate += Monitor_TimeChangedDelegate;
                network.StatusChangedDelegate += Monitor_StatusChangedDelegate;
                _panel.SetLayer(SpriteConstants.UILayer);
            }

            private void Monitor_LongestTimeChangedDelegate(double newTime, DateTime when)
            {
                var LtText = string.Format("{0} ms - {1}", (int)newTime, when);
                LongestLatency.SetText(LtText);
                LongestLatency.SetColor(getColor(newTime));
            }

            /// <summary>
            /// Above 1000 is red, above 500 up to 1000 is orange, and anything else is green, so
            /// exactly 500 is green, exactly 1000 is orange and 1000.5 is red.
            /// </summary>
            private Color getColor(double time)
            {
                if (time > 1000)
                {
                    return Colors.Red;
                }
                else if (time > 500)
                {
                    return Colors.Orange;
                }
                else
                {
                    return Colors.Green;
                }
            }

            public void SetBackgroundColor(Color color)
            {
                _panel.SetColor(color);
            }

            public void Monitor_ErrorChangedDelegate(string error, DateTime when)
            {
                ErrorTextLabel.SetText("Error Happened " + when);
                ErrorText.SetText(error);
                //readjust the height and notify the scrollpane to relocate
                _panel.Height = PanelDefaultHeight + ErrorText.Height + ErrorTextLabel.Height;
                _scrollPane.RecalculateLocation();
            }

            private void Monitor_StatusChangedDelegate(NetStatus newStatus)
            {
                var color = Colors.Red;
                var s = newStatus.ToString();
                // The text comes from newStatus, but the branches test Monitor.Status: Up gives
                // "Online" in green, Unknown gives "Checking Status" in orange, and anything else
                // gives the enum name in red.
                if (Monitor.Status == NetStatus.Up)
                {
                    s = "Online";
                    color = Colors.Green;
                }
                else if (Monitor.Status == NetStatus.Unknown)
                {
                    s = "Checking Status";
                    color = Colors.Orange;
                }
                status.SetText(s);
                status.SetColor(color);
                // A Down status also replaces the latency with a red "---" until the next time
                // update.
                if (newStatus == NetStatus.Down)
                {
                    latency.SetText("---");
                    latency.SetColor(Colors.Red);
                }
            }

            /// <summary>
            /// BuildList calls this directly to seed a row. While the monitor is Down the latency
            /// shows "---"; otherwise it is truncated, so 612.9 shows "612 ms" in orange.
            /// </summary>
            public void Monitor_TimeChangedDelegate(double newTime)
            {
                if (Monitor.Status == NetStatus.Down)
                {
                    latency.SetText("---");
                    latency.SetColor(Colors.Red);
                }
                else
                {
                    var latencyInt = (int)newTime;
                    latency.SetText(latencyInt+" ms");
                    latency.SetColor(getColor(newTime));
                }
            }

            /// <summary>
            /// When done, clean up due process
            /// </summary>

            public void Dispose()
            {
                // The handlers are unhooked first so the monitor no longer calls into this row
                // once its text sprites are disposed.
                Monitor.LongestTimeChangedDelegate -= Monitor_LongestTimeChangedDelegate;
                Monitor.ErrorChangedDelegate -= Monitor_ErrorChangedDelegate;
                Monitor.TimeChangedDelegate -= Monitor_TimeChangedDelegate;
                Monitor.StatusChangedDelegate -= Monitor_StatusChangedDelegate;
                name.Dispose();
                serviceType.Dispose();
                status.Dispose();
                latency.Dispose();
                statusLabel.Dispose();
                latencyLabel.Dispose();
                LongestLatency.Dispose();
                LongestLatencyLabel.Dispose();
                ErrorText.Dispose();
                ErrorTextLabel.Dispose();
                _panel.Dispose();

                //dispose the monitor if this is a temporary latency item
                if (temporary||ShuttingDown) Monitor.Dispose();
            }

            /// <summary>
            /// These forward to the panel, so the scroll pane's moves, resizes and visibility
            /// changes act on the whole row.
            /// </summary>
            public double X { get { return _panel.X; } set { _panel.X = value; } }
            public double Y { get { return _panel.Y; } set { _panel.Y = value; } }

            public int ZIndex { get { return _panel.ZIndex; } set { _panel.ZIndex = value; } }

            public Point Location { get { return _panel.Location; } set { _panel.Location = value; } }

            public bool Visible { get { return _panel.Visible; } set { _panel.Visible = value; } }
            public double Width { get { return _panel.Width; } set { _panel.Width = value; } }
            public double Height { get { return _panel.Height; } set { _panel.Height = value; } }
            public void ChangeParentTo(ISprite newparent)
            {
                _panel.ChangeParentTo(newparent);
            }
        }
    }
}
