/*
 * Web client factory backed by Unity's WWW; each client it makes gets a new game object from the
 * injected factory.
 */
using System.Collections.Generic;
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityWebClientFactory : WebClientFactoryBase
	{
		readonly IGameObjectFactory _gameObjectFactory;
	    readonly IPreferences _preferences;
	    private readonly ILogger _logger;

	    public UnityWebClientFactory(IGameObjectFactory gameObjectFactory, ICacheContainer cacheContainer, INetworkEvents networkEvents, IPreferences preferences, ILogger logger, IDelayHandler delayHandler)
			: base(cacheContainer, preferences, networkEvents, delayHandler)
		{
			_gameObjectFactory = gameObjectFactory;
	        _preferences = preferences;
	        _logger = logger;
		}

        public override IWebClient CreateBundleClient(string url)
        {
            // Bundle clients use the standard request timeout whatever flags the caller passed,
            // and they never clean themselves up.
            float timeout = _preferences.GetFloat("Network.Request.Timeout");
            // Version 0 is passed to LoadFromCacheOrDownload as the cache version for the bundle
            // URL.
            int version = 0;
            _logger.Debug("Using LoadFromCacheOrDownload");
            return new UnityWebClient(_gameObjectFactory.Create(false), WWW.LoadFromCacheOrDownload(url, version), isAssetBundleClient: true, timeout: timeout, selfCleanup: false);
        }

        public override IWebClient CreateClient(string url, byte[] postData, Dictionary<string, string> headers, float timeout, bool selfCleanup)
        {
            // Timeout and self-cleanup arrive here already resolved by the base class's flag
            // handling.
            return new UnityWebClient(_gameObjectFactory.Create(false), url, postData, headers, timeout, selfCleanup);
        }
	}
}
