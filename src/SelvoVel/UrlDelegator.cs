/*
 * Passes URLs to every registered IUrlHandler. The URLs come from three sources: the application's
 * absolute URL at start, a stored "launchUrl" preference, and later UrlChanged events from the
 * notifiers. Notifiers are subscribed and started only when Start is called, and Dispose
 * unsubscribes them. A URL equal to the last one handled is skipped, so repeated reports of the
 * same address run the handlers once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.Web;
using ValneRex.Primitives;
using ValneRex.Framework;
using Uniject;

namespace SelvoVel
{
    public class UrlDelegator : IDisposable
    {
        private readonly IEnumerable<IUrlHandler> _urlHandlers;
        private readonly IApplication _application;
        private readonly IPreferences _preferences;
        private readonly IEnumerable<IUrlUpdateNotifier> _urlUpdateNotifiers;
        private readonly ILogger _logger;

        /// <summary>
        /// Static, so the duplicate check is shared by every instance and outlives any one
        /// delegator.
        /// </summary>
        protected static string LastUrl;

        public UrlDelegator(List<IUrlHandler> urlHandlers, IApplication application, IPreferences preferences, List<IUrlUpdateNotifier> urlUpdateNotifiers, ILogger logger)
        {
            // ToArray copies the handler list, so later changes to the caller's list do not change
            // which handlers run. The notifier list is kept as passed.
            _urlHandlers = urlHandlers.ToArray();
            _application = application;
            _preferences = preferences;
            _urlUpdateNotifiers = urlUpdateNotifiers;
            _logger = logger;
        }

        public void Start()
        {
            var url = _application.AbsoluteUrl;
            HandleUrl(url);

            var launchUrl = _preferences.GetString("launchUrl");
            // The key is deleted right after it is read, so a stored launch URL is consumed once
            // and is not handled again on a later Start.
            _preferences.DeleteKey("launchUrl");
            HandleUrl(launchUrl);

            foreach (var notifier in _urlUpdateNotifiers)
            {
                notifier.UrlChanged += NotifierOnUrlChanged;
                notifier.Start();
            }
        }

        private void NotifierOnUrlChanged(object sender, UrlEventArgs args)
        {
            HandleUrl(args.Url);
        }

        protected void HandleUrl(string url)
        {
            // Null or empty URLs are ignored and leave LastUrl unchanged.
            if (!String.IsNullOrEmpty(url))
            {
                if (url != LastUrl)
                {
                    foreach (var handler in _urlHandlers)
                    {
                        handler.HandleUrl(url);

                        var cloudSiteCode = _preferences.GetString("CloudSiteCode_sync");
                    }

                    // LastUrl is recorded only after all handlers return. If a handler throws, the
                    // URL stays unrecorded and the same URL will be dispatched again.
                    LastUrl = url;
                }
            }
        }

        public void Dispose()
        {
            foreach (var notifier in _urlUpdateNotifiers)
            {
                notifier.UrlChanged -= NotifierOnUrlChanged;
            }
        }
    }
}
