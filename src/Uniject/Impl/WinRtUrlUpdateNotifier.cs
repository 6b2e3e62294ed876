/*
 * Reads a launch URL from the application's arguments and reports when it changes.
 * WinRtLaunchUrlReader takes everything after the first "Uri=" on that line, or returns null. The
 * notifier compares that value with a static last URL when constructed and on each window
 * activation, raising UrlChanged only on a difference. Start raises UrlChanged unconditionally and
 * resets the last URL.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    public class WinRtLaunchUrlReader : ILaunchUrlReader
    {
        private readonly IApplication _application;
        private readonly System.Text.RegularExpressions.Regex _uriRegex = new System.Text.RegularExpressions.Regex("Uri=(.*)");

        public WinRtLaunchUrlReader(IApplication application)
        {
            _application = application;
        }

        public string LaunchUrl
        {
            get
            {
                if (_application.Arguments != null)
                {
                    // Example: the arguments "a=1 Uri=x y" yield "x y", since .* runs to the end
                    // of the line.
                    var match = _uriRegex.Match(_application.Arguments);
                    if (match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                }

                return null;
            }
        }
    }

    public class WinRtUrlUpdateNotifier : ComponentBase, IUrlUpdateNotifier
    {
        private readonly ILaunchUrlReader _urlReader;
        private readonly IApplication _application;
        /// <summary>
        /// Static, so all notifier instances share it: once one has reported a URL, later instances
        /// will not report that same URL again.
        /// </summary>
        private static string _lastUrl; 

        public WinRtUrlUpdateNotifier(GameObjectBase gameObject, ILaunchUrlReader urlReader, IApplication application)
            : base(gameObject)
        {
            _urlReader = urlReader;
            _application = application;
            // Removed again in Dispose.
            _application.WindowActivated += ApplicationOnWindowActivated;

            CheckUrl();
        }

        public event EventHandler<UrlEventArgs> UrlChanged;

        public override void Dispose()
        {
            _application.WindowActivated -= ApplicationOnWindowActivated;
            
            base.Dispose();
        }

        void ApplicationOnWindowActivated(object sender, EventArgs e)
        {
            CheckUrl();
        }

        public void Start()
        {
            _lastUrl = _urlReader.LaunchUrl;
            UrlChanged.RaiseEvent(this, new UrlEventArgs(_lastUrl));
        }

        private void CheckUrl()
        {
            string scheduledUrl = _urlReader.LaunchUrl;
            if (_lastUrl != scheduledUrl)
            {
                UrlChanged.RaiseEvent(this, new UrlEventArgs(scheduledUrl));
                _lastUrl = scheduledUrl;
            }
        }
    }
}
