using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValneRex.Primitives;

namespace Uniject.Impl
{
    /// <summary>
    /// Routes each call to the Unity factory when the WebProxy preference is empty or the address
    /// is this machine's (which a proxy does not serve), otherwise to the .NET factory.
    /// </summary>
    public class WebClientFactorySwitcher : IWebClientFactory
    {
        private readonly IPreferences _preferences;
        private readonly UnityWebClientFactory _unityWebClientFactory;
        private readonly NetWebClientFactory _netWebClientFactory;

        public WebClientFactorySwitcher(IPreferences preferences, UnityWebClientFactory unityWebClientFactory, NetWebClientFactory netWebClientFactory)
        {
            _preferences = preferences;
            _unityWebClientFactory = unityWebClientFactory;
            _netWebClientFactory = netWebClientFactory;
        }

        private bool IsSpecialProxy(string url)
        {
            // True when no proxy is set or the address is a loopback one; the check is repeated on
            // every call, so a preference change applies to the next request.
            Uri uri;
            return string.IsNullOrEmpty(_preferences.GetString("WebProxy")) || (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsLoopback);
        }

        public IWebClient Create(string url, [Optional, DefaultParameterValue(CallFlags.None)] CallFlags callFlags)
        {
            if (IsSpecialProxy(url))
            {
                return _unityWebClientFactory.Create(url, callFlags);
            }
            return _netWebClientFactory.Create(url, callFlags);
        }

        public IWebClient Create(string url, byte[] postData, Dictionary<string, string> headers, [Optional, DefaultParameterValue(CallFlags.None)] CallFlags extraActions)
        {
            if (IsSpecialProxy(url))
            {
                return _unityWebClientFactory.Create(url, postData, headers, extraActions);
            }
            return _netWebClientFactory.Create(url, postData, headers, extraActions);
        }

        public IWebClient CreateBundleClient(string url)
        {
            if (IsSpecialProxy(url))
            {
                return _unityWebClientFactory.CreateBundleClient(url);
            }
            // With a proxy configured this always throws, since the .NET factory has no bundle
            // support.
            return _netWebClientFactory.CreateBundleClient(url);
        }
    }
}
