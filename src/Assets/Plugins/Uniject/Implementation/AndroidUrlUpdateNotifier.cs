/*
 * Raises UrlChanged with the most recently stored URL whenever SetURL is called. Once a URL has
 * been stored, it also raises it whenever the application window is activated. Construction
 * subscribes to WindowActivated and checks once right away; Dispose removes that subscription.
 */
using System;
using System.Runtime.CompilerServices;
using QuaviTix.Extensions;
using ValneRex.Framework;
using UnityEngine;

namespace Assets.Plugins.Uniject.Implementation
{
    public class AndroidUrlUpdateNotifier : MonoBehaviour, IDisposable, global::Uniject.IUrlUpdateNotifier
    {
        private readonly IApplication _application;

        public AndroidUrlUpdateNotifier(IApplication application)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            _application = application;

            _application.WindowActivated += ApplicationOnWindowActiviated;

            CheckUrl();
        }

        public event EventHandler<global::Uniject.UrlEventArgs> UrlChanged;

        public void Dispose()
        {
            if (_application == null)
            {
                return;
            }

            _application.WindowActivated -= ApplicationOnWindowActiviated;
        }

        private void ApplicationOnWindowActiviated(object sender, EventArgs e)
        {
            CheckUrl();
        }

        /// <summary>
        /// Static, so the stored URL is shared by every instance and outlives the instance that set
        /// it.
        /// </summary>
        private static string _lastUrl;

        private void CheckUrl()
        {
            // Nothing is raised until a non-null, non-empty URL has been stored.
            if (!string.IsNullOrEmpty(_lastUrl))
            {
                Start();
            }
        }

        public void Start()
        {
            UrlChanged.RaiseEvent(this, new global::Uniject.UrlEventArgs(_lastUrl));
        }

        /// <summary>
        /// Stores the URL and raises UrlChanged at once, even when the URL is null or empty.
        /// </summary>
        public void SetURL(string url)
        {
            _lastUrl = url;
            Start();
        }
    }
}
