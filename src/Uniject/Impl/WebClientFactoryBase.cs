/*
 * Turns a URL and CallFlags into a configured web client and leaves the concrete client types to
 * subclasses. Create first normalises the URL. It then picks a retrying wrapper, a caching bundle
 * wrapper, or a plain client whose timeout comes from preferences. When Track is set, it attaches
 * handlers that report start, success, failure and retries to the network events object. Each
 * wrapper is given this factory itself.
 */
using System;
using System.Collections.Generic;
using Assets.Plugins.Uniject.Implementation;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace Uniject.Impl
{
	public abstract class WebClientFactoryBase : IWebClientFactory
	{
        readonly ICacheContainer _cacheContainer;
	    readonly IPreferences _preferences;
	    readonly INetworkEvents _networkEvents;
	    readonly IDelayHandler _delayHandler;

	    public abstract IWebClient CreateClient(string url, byte[] postData, Dictionary<string, string> headers, float timeout, bool selfCleanup);
        public abstract IWebClient CreateBundleClient(string url);
 
        protected WebClientFactoryBase(ICacheContainer cacheContainer, IPreferences preferences, INetworkEvents networkEvents, IDelayHandler delayHandler)
        {
            _cacheContainer = cacheContainer;
            _preferences = preferences;
            _networkEvents = networkEvents;
            _delayHandler = delayHandler;
        }

        public IWebClient Create(string url, CallFlags callFlags = CallFlags.None)
        {
            return Create(url, null, null, callFlags);
        }

        /// <summary>
        /// Retry wins over Bundle, and Long wins over Short; with neither Retry nor Bundle set, the
        /// flags choose the timeout preference and whether the client cleans itself up.
        /// </summary>
        public IWebClient Create(string url, byte[] postData, Dictionary<string, string> headers, CallFlags extraActions = CallFlags.None)
		{
		    IWebClient client;
            url = FixUrl(url);
		    if ((extraActions & CallFlags.Retry) == CallFlags.Retry)
            {
                // Retry and Track are removed from the flags the wrapper receives, so Track is
                // applied only to the client returned here; for example, Retry|Bundle|Track passes
                // just Bundle on.
                client = new UnityRetryingWebClient(this, _delayHandler, url, postData, headers,
                extraActions & ~(CallFlags.Retry | CallFlags.Track));
            }
            else if ((extraActions & CallFlags.Bundle) == CallFlags.Bundle)
            {
                client = new UnityCachingWebClient(this, _cacheContainer, url,
                    extraActions & ~(CallFlags.Bundle | CallFlags.Track));
            }
            else
            {
                string timeoutTag;
                if ((extraActions & CallFlags.Long) == CallFlags.Long)
                {
                    timeoutTag = "Network.Request.LongTimeout";
                }
                else if ((extraActions & CallFlags.Short) == CallFlags.Short)
                {
                    timeoutTag = "Network.Request.ShortTimeout";
                }
                else
                {
                    timeoutTag = "Network.Request.Timeout";
                }

                var timeout = _preferences.GetFloat(timeoutTag);
                var selfCleanup = (extraActions & CallFlags.SelfCleanUp) == CallFlags.SelfCleanUp;

                client = CreateClient(url, postData, headers, timeout, selfCleanup);
            }

            if ((extraActions & CallFlags.Track) == CallFlags.Track)
            {
                // Size is a fixed 1024, and progress is read from the client each time GetProgress
                // is called rather than captured once.
                var requestInfo = new RequestInfoAutoProgress
                {
                    FetchType = NetworkFetchType.Standard,
                    Size = 1024,
                    Url = url,
                    GetProgress = () => client.Progress,
                };
                client.OnStart += (sender, args) => _networkEvents.StartedFetching(args.Url, requestInfo);
                client.OnSuccess += (sender, args) => _networkEvents.Success(args.Url);
                client.OnFailure += (sender, args) => _networkEvents.Failure(args.Url);

                // Retry events are hooked up only when the client implements IRetryingWebClient.
                var retryingClient = client as IRetryingWebClient;
                if (retryingClient != null)
                {
                    retryingClient.OnRetry += (sender, args) => _networkEvents.Retrying(args.Url);
                }
            }

            return client;
		}

        private string FixUrl(string url)
        {
            // A null url throws NullReferenceException here, before any client is created.
            return url.Replace("\\", "/");
        }
	}
}
