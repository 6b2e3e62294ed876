using System;

namespace Uniject
{
    /// <summary>
    /// Tells when the URL the application was launched with changes.
    /// </summary>
    public interface IUrlUpdateNotifier
    {
        event EventHandler<UrlEventArgs> UrlChanged;

        /// <summary>
        /// Reports the current URL through UrlChanged.
        /// </summary>
        void Start();
    }
}
