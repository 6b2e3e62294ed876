/*
 * Web client factory that builds NetWebClient instances for the base class's Create methods. Only
 * the URL, post data, headers, preferences and logger reach the client. The timeout and
 * self-cleanup values that the base computes are not passed on, and a request for a bundle client
 * throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace Uniject.Impl
{
    public class NetWebClientFactory : WebClientFactoryBase
    {
        readonly IPreferences _preferences;
        readonly ILogger _logger;

        public NetWebClientFactory(ICacheContainer cacheContainer, IPreferences preferences, INetworkEvents networkEvents, ILogger logger, IDelayHandler delayHandler)
            : base(cacheContainer, preferences, networkEvents, delayHandler)
        {
            _preferences = preferences;
            _logger = logger;
        }

        public override IWebClient CreateClient(string url, byte[] postData, Dictionary<string, string> headers, float timeout, bool selfCleanup)
        {
            return new NetWebClient(url, postData, headers, _preferences, _logger);
        }

        public override IWebClient CreateBundleClient(string url)
        {
            throw new NotSupportedException();
        }
    }
}
